using UnityEngine;

/// <summary>
/// Holds patient mechanics with fixed starting values; the rate starts at 0 since it has no
/// initializer.
/// </summary>
public class DummyPatientModel : MonoBehaviour
{
    public double Resistance { get { return _resistance; } set { _resistance = value; } }
    public double Compliance { get { return _compliance; } set { _compliance = value; } }
    public double PatientRate { get { return _patientRate; } set { _patientRate = value; } }
    public double PatientEffort { get { return _patientEffort; } set { _patientEffort = value; } }

    private double _patientRate;
    private double _resistance = 9;
    private double _compliance = 66;
    private double _patientEffort = 5;


    void Start()
    {
    }

    void Update()
    {
    }
}
