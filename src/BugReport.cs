using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Net;
using System.Net.Mail;
using System.Text;
using UnityEngine.Networking;

using System.ComponentModel;

using TMPro;
using SimpleJSON;

public class BugReport : MonoBehaviour
{

	/// <summary>
	/// The Fields from which we take the input off the user:
	/// </summary>

	#region Fields

	[SerializeField]
	CanvasGroup cgr_bugReport;
	[SerializeField]
	CanvasGroup cgr_loading;
	[SerializeField]
	CanvasGroup cgr_thankYou;
	[SerializeField]
	InputField if_email;
	[SerializeField]
	InputField if_intended;
	[SerializeField]
	InputField if_actual;
	[SerializeField]
	InputField if_comments;

	[SerializeField]
	float f_fadeDuration = 0.35f;
	[SerializeField]
	List<RefreshLayout> list_refreshLayouts = new List<RefreshLayout>();

	Coroutine cor_generateCSV;
	Coroutine cor_generateScreenshot;
	#endregion

	/// <summary>
	/// Data Backend
	/// </summary>
	private const string STR_HEADER = "";


	string receiverAddress = string.Empty;

	Dictionary<string, string> headers = new Dictionary<string, string>();

	public void DisplayBugReportWindow(bool display)
	{
		if (display)
		{
			EventSystemExtension.TriggerChangeTimeScale(0);
			Utils.FadeTargetCanvasGroup_SmootherStep(cgr_bugReport, f_fadeDuration, 1, true, true, true);
			ClearFields();

			foreach (RefreshLayout refreshLayout in list_refreshLayouts)
				refreshLayout.CheckForLayouts();
		}
		else
		{
			HideWindow();
			EventSystemExtension.TriggerChangeTimeScale(1);
		}
	}

	public void HideWindow()
	{
		Utils.FadeTargetCanvasGroup_SmootherStep(cgr_bugReport, f_fadeDuration, 0, false, false, true);
	}

	public void CloseWindow()
	{
		Utils.FadeTargetCanvasGroup_SmootherStep(cgr_bugReport, 0.01f, 0, false, false, true);
		ClearFields();
	}

	public void SendReport()
	{
		DisplayLoading();
		HideWindow();

		StartCoroutine(GenerateBugReport((value) =>
		{
			if (value)
			{
				Debug.Log("Successfully Generated Bug Report");
				
				HideLoading();
				DisplayThankYou();
				EventSystemExtension.TriggerChangeTimeScale(1);
			}
			else
			{
				Debug.LogError("ERROR");
				HideLoading();
				Utils.FadeTargetCanvasGroup_SmootherStep(cgr_bugReport, f_fadeDuration, 1, true, true, true);
			}
		}));

	}

	public IEnumerator GenerateBugReport(System.Action<bool> toReturn)
	{
		// User Input
		List<KeyValuePair<string, string>> list_values = new List<KeyValuePair<string, string>>();
		list_values.Add(new KeyValuePair<string, string>("•USER INPUT", string.Empty));
		string userEmail = if_email.text;
		string userIntended = if_intended.text;
		string userActual = if_actual.text;
		string userComments = if_comments.text;
		list_values.Add(new KeyValuePair<string, string>("User Email", userEmail));
		list_values.Add(new KeyValuePair<string, string>("User Intended Behaviour", userIntended));
		list_values.Add(new KeyValuePair<string, string>("User Actual Behaviour", userActual));
		list_values.Add(new KeyValuePair<string, string>("User Comments", userComments));
		list_values.Add(new KeyValuePair<string, string>(string.Empty, string.Empty));

		// Current Mode
		list_values.Add(new KeyValuePair<string, string>("•CURRENT MODE", string.Empty));
		string curMode = VentilatorLogic.Instance.activeModeName;
		list_values.Add(new KeyValuePair<string, string>("Current Mode", curMode));
		list_values.Add(new KeyValuePair<string, string>(string.Empty, string.Empty));

		// Current Values
		list_values.Add(new KeyValuePair<string, string>("•CURRENT VALUES", string.Empty));

		// get all the values from the parameterLogic
		for (int i = 0; i < 77; i++)
		{
			try
			{
				var param = VentilatorLogic.Instance.parameterLogic.GetParam((VentBackend.ModeControlID)i);
				if (param != null)
				{
					list_values.Add(new KeyValuePair<string, string>(param.Name, param.GetCurrentValueString()));
				}
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}
		list_values.Add(new KeyValuePair<string, string>(string.Empty, string.Empty));


		// Current Events
		list_values.Add(new KeyValuePair<string, string>("•EVENTS", string.Empty));
		DeviceEventLogManager eventManager = FindObjectOfType<DeviceEventLogManager>();
		List<DeviceEventLogManager.EventTextClass> list_allEvents = eventManager.List_AllEventTexts;

		foreach (DeviceEventLogManager.EventTextClass evt in list_allEvents)
		{
			list_values.Add(new KeyValuePair<string, string>(evt.str_timeStamp, evt.str_type + ": " + evt.str_content));
		}
		list_values.Add(new KeyValuePair<string, string>(string.Empty, string.Empty));

		// System Info
		list_values.Add(new KeyValuePair<string, string>("•SYSTEM INFO", string.Empty));
		list_values.Add(new KeyValuePair<string, string>("Device OS", SystemInfo.operatingSystem));
		list_values.Add(new KeyValuePair<string, string>("Device Name", SystemInfo.deviceName));
		list_values.Add(new KeyValuePair<string, string>("Device ID", SystemInfo.deviceUniqueIdentifier));
		list_values.Add(new KeyValuePair<string, string>("Device Type", SystemInfo.deviceType.ToString()));
		list_values.Add(new KeyValuePair<string, string>("Device Model", SystemInfo.deviceModel));
		list_values.Add(new KeyValuePair<string, string>("Battery Level (%)", SystemInfo.batteryLevel > 0 ? (SystemInfo.batteryLevel * 100).ToString() : "N/A"));
		list_values.Add(new KeyValuePair<string, string>("Battery Status", SystemInfo.batteryStatus.ToString()));
		list_values.Add(new KeyValuePair<string, string>("GPU Name", SystemInfo.graphicsDeviceName));
		list_values.Add(new KeyValuePair<string, string>("GPU ID", SystemInfo.graphicsDeviceID.ToString()));
		list_values.Add(new KeyValuePair<string, string>("GPU Type", SystemInfo.graphicsDeviceType.ToString()));
		list_values.Add(new KeyValuePair<string, string>("GPU Memory Size (Mb)", SystemInfo.graphicsMemorySize.ToString()));
		list_values.Add(new KeyValuePair<string, string>("Processor Count", SystemInfo.processorCount.ToString()));
		list_values.Add(new KeyValuePair<string, string>("Processor Frequency (MHz)", SystemInfo.processorFrequency.ToString()));
		list_values.Add(new KeyValuePair<string, string>("Processor Type", SystemInfo.processorType));
		list_values.Add(new KeyValuePair<string, string>("System Memory Size (Mb)", SystemInfo.systemMemorySize.ToString()));

		// Split KeyValuePairs
		List<string> headers = new List<string>();
		List<string> data = new List<string>();

		foreach (KeyValuePair<string, string> pair in list_values)
		{
			headers.Add(pair.Key.Replace("\t", string.Empty));
			data.Add(pair.Value.Replace("\t", string.Empty));
		}

		string dirPath = string.Empty;

		// Create CSV file in persistent datapath
		yield return StartCoroutine(CreateCSVDataFile((value) =>
		{
			if (!string.IsNullOrEmpty(value))
				dirPath = value;
			else
				Debug.LogError("DirPath not found");
		}, headers, data));

		// Also get an in-game-screenshot
		ApplicationManager.Instance.DisplayDebugConsole(true);
		yield return new WaitForSecondsRealtime(.15f);
		yield return StartCoroutine(TakeScreenshot((Path.Combine(dirPath, "screenshot.png"))));
		ApplicationManager.Instance.DisplayDebugConsole(false);

		for (int i = 1; i < 5; i++)
		{
			ApplicationManager.Instance.DisplayMonitoringWindow(true, i);

			yield return new WaitForSecondsRealtime(.35f);

			yield return StartCoroutine(TakeScreenshot(Path.Combine(dirPath, "monitoring" + i + ".png")));
		}

		ApplicationManager.Instance.DisplayMonitoringWindow(false, 0);
		// Send out email
		// Manage email subject
		string mailBody = "The user " + MANAGER_UserManagement.Instance.CurrentUser.UserName + " has submitted a bug report on: "
												+ DateTime.Now.ToLongDateString() + " - " + DateTime.Now.ToShortTimeString()
												+ ". See attached files.";

		bool sent = false;
		yield return StartCoroutine(OnSendEmailThroughWebClient((value) =>
		{
			sent = value.Key;
			if (value.Key)
				Debug.Log("SUCCESS: " + value.Value);
			else
				Debug.LogWarning("FAILED: " + value.Value);
		}, "VALNOLOR-C6 simulator", "[BUG REPORT]", dirPath));

		yield return new WaitForSecondsRealtime(2);
		
		toReturn(sent);

		yield return null;

	}

	public void OnMessageSent(object sender, AsyncCompletedEventArgs e)
	{
		string token = (string)e.UserState;

		if (e.Cancelled)
			Debug.LogError("CANCELLED: " + token);

		if (e.Error != null)
			Debug.LogError("ERROR: " + token + ", => " + e.Error);

		else Debug.LogError("SUCCESS: The email was sent to: " + receiverAddress);
	}

	public IEnumerator TakeScreenshot(System.Action<bool> toReturn)
	{
		yield return null;
	}

	public void DisplayLoading()
	{
		Utils.FadeTargetCanvasGroup_SmootherStep(cgr_loading, f_fadeDuration, 1, true, true, true);
	}

	public void HideLoading()
	{
		Utils.FadeTargetCanvasGroup_SmootherStep(cgr_loading, f_fadeDuration, 0, false, false, true);
	}

	public void DisplayThankYou()
	{
		Utils.FadeTargetCanvasGroup_SmootherStep(cgr_thankYou, f_fadeDuration, 1, true, true, true);
	}

	public void HideThankYou()
	{
		Utils.FadeTargetCanvasGroup_SmootherStep(cgr_thankYou, f_fadeDuration, 0, false, false, true);
	}

	private void ClearFields()
	{
		if_email.text = string.Empty;
		if_intended.text = string.Empty;
		if_actual.text = string.Empty;
		if_comments.text = string.Empty;
	}

	/// <summary>
	/// CSV-manager: Reading and Writing within the CSVs
	/// </summary>
	/// 
	public IEnumerator CreateCSVDataFile(System.Action<string> dirPathToReturn, List<string> headers, List<string> data)
	{
		string[][] output = new string[][] { headers.ToArray(), data.ToArray() };

		StringBuilder sb = new StringBuilder();
		string delimiter = "\t";

		for (int i = 0; i < headers.Count; i++)
			sb.AppendLine(headers[i] + delimiter + data[i]);
			

		string dirPath = Path.Combine(Application.persistentDataPath, Path.Combine("Bug Reports", Utils.GetEpochAsString()));
		if (!Directory.Exists(dirPath))
		{
			Directory.CreateDirectory(dirPath);
		}
		yield return new WaitForSecondsRealtime(.25f);
		string filePath = Path.Combine(dirPath, "BugReport.csv");
		if (File.Exists(filePath))
		{
			// write stuff!
			StreamWriter writer = File.CreateText(filePath);
			writer.WriteLine(sb);
			writer.Close();
		}
		else
		{
			// write stuff!
			StartCoroutine(CreateNewFile((value) =>
			{
				if (value)
				{
					// write stuff!
					StreamWriter writer = File.CreateText(filePath);
					writer.WriteLine(sb);
					writer.Close();
				}
			}, filePath));
			
		}

		dirPathToReturn(dirPath);

		yield return new WaitForSecondsRealtime(2);

		yield return null;
	}

	private IEnumerator CreateNewFile(System.Action<bool> value, string filePath)
	{
		File.Create(filePath).Dispose();

		if (File.Exists(filePath))
		{
			yield return new WaitForSecondsRealtime(1);
			value(true);
		}
		else
		{
			value(false);
		}

		yield return null;
	}

	private IEnumerator TakeScreenshot(string filePath)
	{
		int resWidth = Screen.currentResolution.width;
		int resHeight = Screen.currentResolution.height;

		RenderTexture rt = new RenderTexture(resWidth, resHeight, 24);

		// Get camera render texture
		Camera mainCam = Camera.main.GetComponent<Camera>();
		mainCam.targetTexture = rt;

		// Create new Texture2D
		Texture2D screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);

		// Read pixels
		mainCam.Render();
		RenderTexture.active = rt;
		screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
		
		// Release camera
		mainCam.targetTexture = null;
		RenderTexture.active = null;
		Destroy(rt);

		// Encode texture into PNG
		byte[] bytes = screenShot.EncodeToPNG();

		File.WriteAllBytes(filePath, bytes);

		Debug.Log("Took screenshot to: " + filePath);

		yield return null;
	}

	IEnumerator SendEmail(System.Action<object, AsyncCompletedEventArgs> callBack, string senderUsername, string senderAddress, string senderPassword, string subject = "No Subject", string body = "No Content", string[] attachments = null)
	{
		string post_url = "https://www.ventilator-vendor.example/.rest/nodes/v1/dam/Static/sim/rss/bug-report-email.json";

		string tokenString = MANAGER_UserManagement.Instance.authenticateBasic("<BACKEND_USER>", "<BACKEND_PASSWORD>");
		headers.Clear();
		headers.Add("AUTHORIZATION", tokenString);

		string uuid = string.Empty;

		// Request email from remote JSON
		WWW remote = new WWW(post_url, null, headers);

		float timeout = 0f;
		float maxTimeOut = 5f;

		while (!remote.isDone && timeout <= maxTimeOut)
		{
			timeout += .1f;
			Debug.Log("fetching email address file... ");
			yield return new WaitForSecondsRealtime(.1f);
		}

		if (timeout > maxTimeOut)
		{
			Debug.LogError("ERROR: fetching email address file: TIME OUT");
		}
		else
		{
			if (remote.bytesDownloaded > 0)
			{
				if (string.IsNullOrEmpty(remote.error))
				{
					// Get uuid
					yield return StartCoroutine(GetUUIDFromFileAt((value) =>
					{
						if (!string.IsNullOrEmpty(value))
							uuid = value;
					}, post_url));
				}
				else
				{
					Debug.LogError("ERROR: Can't read bug report email file!");
				}
			}
			else
			{
				Debug.LogError("ERROR: Bug report email file could not be found!");
			}

			// Get URL in JSON file
			string temp_filepath = "https://www.ventilator-vendor.example/dam/jcr:" + uuid;

			WWW get_filepath = new WWW(temp_filepath);

			while (!get_filepath.isDone)
			{
				yield return null;
			}

			if (get_filepath.bytesDownloaded > 0)
			{
				string json = get_filepath.text;

				JSONNode data = JSON.Parse(json);
				receiverAddress = (string)data["bug-report-email"];

				Debug.LogWarning("email: " + receiverAddress);

			}
			else
			{
				Debug.LogError("ERROR: Bug report email file not found on server!");
			}
		}

		// Use mail client
		MailMessage mail = new MailMessage
		{
			From = new MailAddress(senderAddress, ("[No Reply] Bug Report: Ventilator Simulation (" + (ApplicationManager.Instance.isC6 ? "C6" : "C3") + ")"), System.Text.Encoding.UTF8),
			Subject = subject,
			Body = body
		};

		if (attachments != null && attachments.Length > 0)
			for (int i = 0; i < attachments.Length; i++)
				mail.Attachments.Add(new Attachment(attachments[i]));

		mail.To.Add(receiverAddress);

		var smtpClient = new SmtpClient("mail.mailhost.example")
		{
			Port = 587,
			Credentials = new NetworkCredential(senderAddress, senderPassword),
			EnableSsl = true,
		};

		// Certificate
		ServicePointManager.ServerCertificateValidationCallback = delegate (object s, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
		{
			return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
		};

		// Callback
		smtpClient.SendCompleted += new SendCompletedEventHandler(callBack);

		// Send it
		smtpClient.SendAsync(mail, "token");

		yield return null;
	}

	public IEnumerator GetUUIDFromFileAt(System.Action<string> returnUUID, string url)
	{
		WWW request = new WWW(url, null, headers);

		while (!request.isDone)
		{
#if DEBUG
			Debug.Log("Building payload...");
#endif
			yield return null;
		}

		var JSONString = request.text.Replace("@", string.Empty);

		if (string.IsNullOrEmpty(JSONString))
		{
			Debug.LogError("UUID NOT FOUND");
			returnUUID(string.Empty);
		}
		else
		{
			var N = JSON.Parse(JSONString);
			string uuid = (string)N["identifier"];
#if DEBUG
			Debug.Log("UUID: " + uuid);
#endif
			returnUUID(uuid);
		}

		yield return null;
	}

	public IEnumerator OnSendEmailThroughWebClient(System.Action<KeyValuePair<bool, string>> value, string fromName, string subject, string dirPath)
	{
		// Create Web request
		var form = new WWWForm();

		form.AddField("post_fromName", fromName);
		form.AddField("post_subject", subject);

		lzip.compressDir(dirPath, 5, dirPath + ".zip", false, null, false);

		// Wait for zip to happen
		yield return new WaitForSecondsRealtime(.25f);

		WWW localFile = new WWW("file:///" + dirPath + ".zip");

		form.AddBinaryData("post_file", localFile.bytes, dirPath + ".zip", "text/plain");

		Debug.LogWarning("localfile: " + localFile.url);

		form.AddField("post_content", "<h1>BUG REPORT</h1>\n<p>A bug report came in from the Valnolor-C6 Simulator application.</p>");
		string url = "https://www.dev.bugreport-relay.example/Valnolor/WebMail.php";

		var www = new WWW(url, form);
		float timeout = 0;
		while (!www.isDone)
		{
			timeout += Time.unscaledDeltaTime;
			yield return null;
		}

		if (www.bytesDownloaded > 0)
			if (string.IsNullOrEmpty(www.error))
			{
				if (www.text.StartsWith("true|"))
					value(new KeyValuePair<bool, string>(true, www.text.Split('|')[1]));
				else if (www.text.StartsWith("ERROR"))
					value(new KeyValuePair<bool, string>(false, www.text + " //// " + www.error));
				else
					value(new KeyValuePair<bool, string>(false, www.text + " //// " + www.error));
			}
			else
				value(new KeyValuePair<bool, string>(false, www.text + " //// " + www.error));
		else
			value(new KeyValuePair<bool, string>(false, www.text + "---ERROR: Could not reach database." + www.error));

		yield return null;

	}
}
