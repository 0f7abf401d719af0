/*
 * Each frame, moves the main camera to whichever candidate camera is closest to the target by
 * scanning every candidate's distance.
 */
using UnityEngine;

public class CamerasSpertas : MonoBehaviour
{
    public GameObject[] Cameras;
    public GameObject CameraMain;
    public GameObject Target;
    public int cameraativa;
    private float distancia;
    private float menor = float.PositiveInfinity;

    private void Start()
    {
    }

    private void Update()
    {
        for (int i = 0; i < Cameras.Length; i++)
        {
            this.distancia = Vector3.Distance(Cameras[i].transform.position, this.Target.transform.position);
            if (this.distancia < this.menor)
            {
                this.menor = this.distancia;
                this.cameraativa = i;
            }
        }
        CameraMain.transform.position = Cameras[this.cameraativa].transform.position;
        // Resetting the minimum lets the next frame's scan choose afresh; on equal distances the
        // lower index wins.
        this.menor = float.PositiveInfinity;
    }
}
