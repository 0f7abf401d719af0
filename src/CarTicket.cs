/*
 * Holds a car's part IDs and tuning values, such as gear ratios, tyre slip, brakes, suspension,
 * centre of gravity and fuel, on a component kept alive across scene loads so the values stay
 * available after a new scene loads.
 */
using System;
using UnityEngine;

public class CarTicket : MonoBehaviour
{
    public int Chassi;
    public int Celula;
    public int Bico;
    public int Respiro;
    public int Aileron;
    public int MotorFrame;
    public int AerofolioR;
    public int AerofolioF;
    public int SuspencaoBR;
    public int SuspencaoFR;
    public int SuspencaoBL;
    public int SuspencaoFL;
    public int PneuF;
    public int PneuB;
    public int AirIntake;
    public int Motor;
    public int Kers;
    public int Auxiliar;
    public float FWForce;
    public bool assistweel;
    public float RWForce = 2f;
    public float Motorinertia = 1f;
    public float Aerofolio = 10f;
    public float PneuFrontSlipSide = 1000f;
    public float PneuFrontSlipFoward = 1000f;
    public float PneuRearSlipSide = 1000f;
    public float PneuRearSlipFoward = 1000f;
    public float Driftfactor = 10f;
    /// <summary>
    /// Six ratios by default: 50 for the first entry and 60 for the other five.
    /// </summary>
    public float[] GearRatio = new float[] { 50f, 60f, 60f, 60f, 60f, 60f };
    public bool progressivewheel = true;
    public float progressivecurve = 40f;
    public float assistweellevel = 1f;
    public bool ABS = true;
    public float ABSlevel = 10f;
    /// <summary>
    /// Default offset of 3 units down and 2.5 units along z.
    /// </summary>
    public Vector3 Centerofgravity = new Vector3(0f, -3f, 2.5f);
    public float frontbreak = 80f;
    public float rearbreak = 80f;
    public float motortone = 50f;
    public float Fuel = 90f;
    /// <summary>
    /// Suspension values come in two parallel groups, suffixed F and M, each with distance, spring,
    /// damper, target position and mass.
    /// </summary>
    public float SuspencionDistanceF = 1f;
    public float SuspencionSpringF = 1000f;
    public float SuspencionDamperF = 1f;
    public float SuspencionTargetPositionF = 1f;
    public float SuspencionMassF = 1f;
    public float SuspencionDistanceM = 1f;
    public float SuspencionSpringM = 1000f;
    public float SuspencionDamperM = 1f;
    public float SuspencionTargetPositionM = 1f;
    public float SuspencionMassM = 1f;

    private void Start()
    {
        // Unity only keeps root GameObjects across loads, so this component must sit on a root
        // object.
        UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
    }
}
