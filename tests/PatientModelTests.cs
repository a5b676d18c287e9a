using VentBackend;
using Xunit;

/// <summary>
/// The patient model and its scenarios, through VentModel, ParameterLogic_C6, MonitorLogic and
/// the lung model wired as VentilatorLogic wires them. Scenarios: 0 Default (passive, 174 cm
/// male), 1 ARDS (passive, 164 cm female; chapters Mild, Moderate, Severe), 2 COPD (active).
/// </summary>
public class PatientModelTests : SimulationTests
{
    public PatientModelTests() : base("I_2_E")
    {
    }

    [Fact]
    public void AScenarioChapterChangesTheLungTheVentilatorBreathesInto()
    {
        patient.selectScenario(1);
        float mildCompliance = patient.Compliance;
        logic.SetActiveVentilationMode("PCV+");
        logic.GetParam("Pcontrol").ChangeValue(15);
        logic.GetParam("Rate").ChangeValue(10);
        logic.GetParam("I_2_E").ChangeValue(0);
        logic.OffStandby();
        Run(20);
        float mildVolume = monitor.GetMonitoredParamValue(mdl_outNum_full_set.VTE);

        patient.selectChapter(2);
        Run(20);

        // Both time constants are short against Ti (3 s), so at the same pressure the volume
        // follows the compliance: "Severe" has half the compliance of "Mild".
        Assert.Equal(0.5f, patient.Compliance / mildCompliance, 3);
        Assert.InRange(monitor.GetMonitoredParamValue(mdl_outNum_full_set.VTE) / mildVolume, 0.48f, 0.52f);
    }

    [Fact]
    public void IBWFollowsHeightAndGender()
    {
        // A scenario brings its patient (164 cm, female) to the ventilator's patient controls.
        patient.selectScenario(1);
        Assert.Equal(164, logic.getPatientHeightCM(), 1);
        Assert.Equal(1, logic.GetGender());
        Assert.Equal(56.06f, logic.GetParam("IBW").GetValue(), 2);

        // Below adult size the child formula takes over from Devine's (which would give 3.8 kg);
        // tall adults keep Devine's.
        Assert.Equal(15.4f, patient.calculateIBW(0, 100), 1);
        Assert.Equal(79.7f, patient.calculateIBW(1, 190), 1);

        // A height edit previews the IBW; cancelled, the committed IBW shows again.
        ControlledParameter height = logic.GetParam(ModeControlID._FIRST);
        InfoParameter shown = logic.GetInfo(InfoParameterID.IBW);
        height.StartEditing();
        height.ChangeEditValue(20);
        Assert.NotEqual(56.06f, shown.GetValue(), 2);
        height.EndEditing(false);
        Assert.Equal(56.06f, shown.GetValue(), 2);
    }
}
