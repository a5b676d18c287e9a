/*
 * Shows or hides the four tab buttons and opens a single tab panel for the field currently
 * selected in the scene's LayoutManager. On enable, CheckPropertabs reads the selected field's
 * availability flags to set the buttons, then inspects the current display object to choose which
 * tab panel to open. SetActiveTab does nothing outside C6 mode.
 */
using UnityEngine;

public class LayoutUITabs : MonoBehaviour {

	public LayoutManager sceneLayoutManager;

	/// <summary>
	/// DISPLAY THE APPROPRIATE TAB FOR THE ASSET, FOR C6
	/// </summary>
	 public enum FieldType
	{
		Graphic,
		Waveform,
		Loop,
		Trend,
		NONE,


	}

	 public GameObject WaveFormsButton;
	 public GameObject TrendsButton;
	 public GameObject LoopsButton;
	 public GameObject GraphicsButton;

	 
	 public GameObject WaveFormsTab;
	 public GameObject TrendsTab;
	 public GameObject LoopsTab;
	 public GameObject GraphicsTab;
	 


	void OnEnable()
	{
		CheckPropertabs();
	}

	public void CheckPropertabs()
	{
		if (this.sceneLayoutManager.SelectedField != null)
		{
			Field selectedField = this.sceneLayoutManager.SelectedField;


			if (selectedField != null)
			{
				// The dynamic lung flag drives the Graphics button.
				this.ActivateAppropriateTabs(selectedField.WaveFormsAvailable, selectedField.TrendsAvailable, selectedField.LoopsAvailable, selectedField.DynamicLungAvailable);

				if (selectedField.currentCD != null)
				{
				}
			}

			if (this.sceneLayoutManager.curDisplayObj != null)
			{
				// The checks run in this order, so a display object matching several kinds opens
				// the first match; if none match, the tabs keep their previous state.
				if (this.sceneLayoutManager.curDisplayObj.IsGraphic())
				{
					this.SetActiveTab(LayoutUITabs.FieldType.Graphic);
				}
               else if (this.sceneLayoutManager.curDisplayObj.IsLoop())
				{
					this.SetActiveTab(LayoutUITabs.FieldType.Loop);
				}
				else if (this.sceneLayoutManager.curDisplayObj.IsWaveForm().Key)
				{
					this.SetActiveTab(LayoutUITabs.FieldType.Waveform);

				}
				else if (this.sceneLayoutManager.curDisplayObj.isTrend())
				{
					this.SetActiveTab(LayoutUITabs.FieldType.Trend);
				}
			}

			
		}
	}
	

	public void ActivateAppropriateTabs(bool WaveFormsAvailable, bool TrendsAvailable, bool LoopsAvailable, bool GraphicsAvailable)
	{
		// Each button is optional; an unassigned one is skipped rather than toggled.
		if (this.WaveFormsButton != null)
		{
			this.WaveFormsButton.SetActive(WaveFormsAvailable);
		}

		if (this.TrendsButton != null)
		{
			this.TrendsButton.SetActive(TrendsAvailable);
		}
	
		if (this.LoopsButton != null)
		{
			this.LoopsButton.SetActive(LoopsAvailable);
		}
	
		if (this.GraphicsButton != null)
		{
			this.GraphicsButton.SetActive(GraphicsAvailable);
		}
	}

	public void SetActiveTab(LayoutUITabs.FieldType fieldType)
	{
		//This is only for C6
		if (!ApplicationManager.Instance.isC6)
		{
			return;
		}

		//deactivate all tabs
		WaveFormsTab.SetActive(false);
		 TrendsTab.SetActive(false);
		 LoopsTab.SetActive(false);
		 GraphicsTab.SetActive(false);
		
		//activate the correct one
		switch (fieldType)
		{			
			case FieldType.Graphic:		
				GraphicsTab.SetActive(true);
                break;

			case FieldType.Waveform:
				WaveFormsTab.SetActive(true);
				break;

			case FieldType.Loop:
                LoopsTab.SetActive(true);
				break;

			case FieldType.Trend:
				TrendsTab.SetActive(true);
				break;

			case FieldType.NONE:
				break;

			default:
				break;
		}
	}
}
