using UnityEngine;

/// <summary>
/// Creates a Material suitable for rendering camera motion vectors into a Render Texture.
/// </summary>
public class MotionVectorMaterialFactory {

	/// <summary>
	/// Unity's overloaded bool test also reloads the shader if the cached one was destroyed.
	/// </summary>
	static private Shader m_motionVectorShader;

	static public Shader MotionVectorShader {
		get {
			if (!m_motionVectorShader) {
				m_motionVectorShader = Shader.Find ("Hidden/Motion Vectors");
			}
			return m_motionVectorShader;
		}
	}
	
	/// <summary>
	/// Creates a material that can be used for rendering motion vectors
	/// </summary>
	static public Material NewMaterial() {
		return new Material(MotionVectorShader);
	}
}
