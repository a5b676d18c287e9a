using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;
using VentBackend;

/// <summary>
/// Implements IScenario by reading from and writing to the patient model on
/// VentilatorLogic.Instance; run status and progression mode are held only in this component.
/// </summary>
public class DummyScenarioImplementor : MonoBehaviour, IScenario
{
    public VentilatorLogic tempBVL;
    VentBackend.ValnolorAPI tempValnolorAPI;
    string activeScenario;
    string activeChapter;

    //available scenarios
    [SerializeField]
    public List<string> Scenarios = new List<string>();

    [SerializeField]
    public List<string> Chapters = new List<string>();

    string status;

    int progressionState = 0;

    float _runTime;
    float _modelSpeed;
    float _modelTime;
    float _chapterCountDown;

    //scenario for my example implementation
    void Start()
    {


        // The patient model's names come in "prefix: name" form, so the prefix is dropped before
        // the names are stored.
        Scenarios = SplitScenarioNames(VentilatorLogic.Instance.patientModel.printScenarioNames());
    }

    /// <summary>
    /// Keeps only the text after ": " when a name splits into exactly two parts; any other shape,
    /// such as no separator or more than one, is kept whole. Example: "3: Asthma" gives "Asthma".
    /// The output has the same count and order as the input, so indexes stay aligned with the
    /// model.
    /// </summary>
    public List<string> SplitScenarioNames(List<string> namesToSplit){
        List<string> NamesToReturn = new List<string>();
        for(int count = 0; count < namesToSplit.Count; count++){
           string[] k = Regex.Split(namesToSplit[count], ": ");
           if(k != null){
              if(k.Length == 2){
                NamesToReturn.Add(k[1]);
              }
              else{
                NamesToReturn.Add(namesToSplit[count]);
              }
            
           }
           else{
               NamesToReturn.Add(namesToSplit[count]);
           }
        }

        return NamesToReturn;
    }

    public List<string> GetScenarioKeys(){
       return SplitScenarioNames(VentilatorLogic.Instance.patientModel.printScenarioNames());
    }

    /*
    This is example of what might happen in you code to retrieve a list of names and place them into an
    array of strings. This example uses a c# List but you can also do a foreach on a GameObject.List to do the same
    */
    public string[] GetScenarioNames()
    {
        // Each call rebuilds the list from the model, so the translations below are never applied
        // twice.
        List<string> scenarioNames = SplitScenarioNames(VentilatorLogic.Instance.patientModel.printScenarioNames());
        if(scenarioNames != null)

        for(int counter = 0; counter < scenarioNames.Count; counter++){

            // Empty names become "Default" and are not translated. Every other name is used as a
            // translation key.
            if(scenarioNames[counter] == null || scenarioNames[counter] == string.Empty){
                scenarioNames[counter] = "Default";
            }
            else{
                scenarioNames[counter] = ApplicationManager.Instance.ReturnTranslationWithKey(scenarioNames[counter]);
            }
            
        }
        else{
            Debug.LogError("scenarioNames are null.");
        }

        // Overwrites the serialized Scenarios list with the translated names, replacing the
        // untranslated names that Start stored.
        Scenarios = scenarioNames;
        return Scenarios.ToArray();
    }

    /*
    This is an example of what might happen in your code to return the index number of the 
    currently selected scenario, which should be between 0 and the length of the array that is 
    being returned by GetScenarioNames()
    */
    public int GetActiveScenarioIndex()
    {
        return VentilatorLogic.Instance.patientModel.getCurrentScenario();
    }

    /// <summary>
    /// Indexes the translated array with the model's current scenario, so the model must keep its
    /// index inside the list it returned.
    /// </summary>
    public string GetActiveScenarioDisplayName(){
        int currentScenario = VentilatorLogic.Instance.patientModel.getCurrentScenario();
        string[] OurScenarios = GetScenarioNames();
        return OurScenarios[currentScenario];
    }

    /// <summary>
    /// An index outside the model's range selects nothing and fires no ChangeScenario event.
    /// ParamRefresh is still fired either way.
    /// </summary>
    public void SetScenario(int index)
    {
        if(index > -1 && index < VentilatorLogic.Instance.patientModel.getNumberOfScenarios()){      
           VentilatorLogic.Instance.patientModel.selectScenario(index);
           EventSystemExtension.TriggerChangeScenario();
        }
        EventSystemExtension.TriggerParamRefresh();
    }

    /// <summary>
    /// Labels are zero-based over the chapter count; for example, a count of 3 gives "0/3", "1/3",
    /// "2/3". A count of zero gives an empty array.
    /// </summary>
    public string[] GetChapterNames()
    {
        //return temp array of ints from 0 to how many chapters are in the scenario. If you do not have chapters, return an empty string array
        int count = VentilatorLogic.Instance.patientModel.getChapterCount();
        Chapters.Clear();
        for(int k = 0; k < count; k++){
            Chapters.Add(k + "/" + count);

        }
        return Chapters.ToArray();
    }

    public int GetActiveChapterIndex()
    {
        int chapterIndex = VentilatorLogic.Instance.patientModel.getCurrentChapter();
        return chapterIndex;
    }

    /// <summary>
    /// An index outside 0 to count-1 is ignored without any message.
    /// </summary>
    public void SetChapter(int index)
    {
        if(index < VentilatorLogic.Instance.patientModel.getChapterCount() && index > -1){
          VentilatorLogic.Instance.patientModel.selectChapter(index);
          EventSystemExtension.TriggerChangeChapter();
        }
    }

    public string GetStatus()
    {
        return status;
    }

    /// <summary>
    /// Runtime and model time both return the model's scenario time. _modelSpeed and
    /// _chapterCountDown are never assigned here, so they stay 0.
    /// </summary>
    public float GetScenarioRuntime(){
        return VentilatorLogic.Instance.patientModel.getScenarioTime();
    }

    public float GetModelSpeed(){
        return _modelSpeed;
    }

    public float GetModelTime(){
        return VentilatorLogic.Instance.patientModel.getScenarioTime();
    }

    public float GetChapterCountdown(){
        return _chapterCountDown;
    }

    /*
    In my simple example we're just storing the current state as a string. Your returns could be enums, strings, ints etc
    */
    public void PlayerRun()
    {
        status = "running";
    }

    public void PlayerPause()
    {
        status = "paused";
    }

    public void PlayerStop()
    {
        status = "Stopped";
    }

    //should return an int as these can be easily compared in the scripts that call this function
    //for my example I'm just returning an int circa what the int values of our player state
    public int GetPlayerState()
    {
        // PlayerStop stores "Stopped", so both spellings map to 2. A status that was never set
        // (null) falls through to -1.
        switch (status)
        {
            case "running":
                return 0;

            case "paused":
                return 1;

            case "stopped":
            case "Stopped":
                return 2;

            default:
                return -1;
        }
    }

    /*
    //This is an example of how you might choose between two modes- one for Manual progression
    //and one for Scripted progression in your code
    */
    public void ProgressionScripted()
    {
        // 0 means scripted and 1 means manual. The field starts at 0, so scripted is the default.
        progressionState = 0;
    }
    public void ProgressionManual(){
        progressionState = 1;
    }

    /*
    possible values for ProgressionState are currently scripted or manual. Return these values in your implementation
    */
    public int GetProgressionState()
    {
        return progressionState;
    }

}
