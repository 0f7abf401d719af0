/*
 * On its first Update, filters the featured-car panels by the Carenagem unlock flags: unlocked
 * panels get consecutive indices starting at carrosFeaturedStartPanelIndex, with their former
 * index saved in carenagemID, while locked ones are removed from the panel manager and destroyed.
 */
using System;
using UnityEngine;

public class ArrumaPaineisCarros : MonoBehaviour
{
    public UIPanelManager panelManager;
    public UIPanel[] carrosFeatured;
    public int carrosFeaturedStartPanelIndex;
    /// <summary>
    /// Indexed by new panel index minus the start index; slots beyond the unlocked count stay 0.
    /// </summary>
    public static int[] carenagemID;
    private bool runOnce = true;

    private void Update()
    {
        if (runOnce)
        {
            carenagemID = new int[carrosFeatured.Length];
            int nextIndex = this.carrosFeaturedStartPanelIndex;
            for (int i = 0; i < carrosFeatured.Length; i++)
            {
                // With a start index of 3, the first panel checks Carenagem[2].
                if (MainScript.Carenagem[(this.carrosFeaturedStartPanelIndex + i) - 1])
                {
                    carenagemID[nextIndex - this.carrosFeaturedStartPanelIndex] = carrosFeatured[i].index;
                    carrosFeatured[i].index = nextIndex++;
                }
                else
                {
                    this.panelManager.RemoveChild(carrosFeatured[i].gameObject);
                    UnityEngine.Object.Destroy(carrosFeatured[i].gameObject);
                }
            }
            runOnce = false;
        }
    }
}
