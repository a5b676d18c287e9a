using System;
using System.IO;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the expiry date read from the StreamingAssets file; the file's text is XOR-encoded with
/// key.
/// </summary>
public class ExpiryMenu : MonoBehaviour
{
	[SerializeField] private GameObject go_expiryMenu = null;
	[SerializeField] private Text txt_message1 = null;
	[SerializeField] private Text txt_date = null;
	[SerializeField] private Text txt_msgdate = null;
    [SerializeField] private Text txt_message2 = null;
    [SerializeField] private Text txt_btnMsg = null;
	[SerializeField] private Button btn_continue = null;

	//For Event Handling
	public static Action onDateChecked = null;

	//The simple key to uncrypt
	public int key = 129;

	/// <summary>
	/// Stores the expiry data model
	/// </summary>
	[System.Serializable]
	public class ExpiryDate
	{
		public string date = string.Empty;
		public ExpiryDate()
		{
		}
		public ExpiryDate(string date)
		{
			this.date = date;
		}
	}

	public void Start()
	{
		string filePath = Path.Combine(Application.streamingAssetsPath, "expiry.json");

		if (File.Exists(filePath))
		{
			// The file holds XOR-encoded JSON, so it is decoded before parsing; a missing file
			// leaves txt_date unchanged.
			string encryptedJsonString = EncryptDecrypt(File.ReadAllText(filePath, System.Text.Encoding.UTF8));
			string dataAsJson = encryptedJsonString;
			ExpiryDate expiry = JsonUtility.FromJson<ExpiryDate>(dataAsJson);
			string readDate = expiry.date;
            txt_date.text = readDate;
		}
	}

	/// <summary>
	/// Updates/Writes the date for the application to expire.
	/// </summary>
	public void WriteDate()
	{
		string filePath = Path.Combine(Application.streamingAssetsPath, "expiry.json");
		// The date is fixed here, so every call writes the same value.
		DateTime expirydate = new DateTime(2018,5,21);

		System.Globalization.CultureInfo provider = System.Globalization.CultureInfo.CurrentCulture;
		// Formatted with the current culture, so CompareDates and HasExpired must parse it under
		// the same culture.
		ExpiryDate newExpiry = new ExpiryDate(expirydate.ToString("yyyy/MM/dd", provider));

		// Only overwrites an existing file; if it is missing, nothing is written.
		if (File.Exists(filePath))
		{
			string dataAsJson = JsonUtility.ToJson(newExpiry);
			File.WriteAllText(filePath, EncryptDecrypt(dataAsJson), System.Text.Encoding.UTF8);
		}
	}

	/// <summary>
	/// Invoke Event for Date Checking
	/// </summary>
	public void CheckDate()
	{
		if (onDateChecked != null)
		{
			onDateChecked();
		}
	}

	/// <summary>
	/// Compares the difference of the supplied date and the current date in days.
	/// Negative or zero is valid date.
	/// Positive number is expired.
	/// </summary>
	/// <returns>The dates.</returns>
	/// <param name="dateToCompare">Date to compare.</param>
	public int CompareDates(string dateToCompare)
	{
		System.Globalization.CultureInfo provider = System.Globalization.CultureInfo.CurrentCulture;
		// Throws FormatException if the string does not parse under the current culture.
		DateTime dtDateToCompare = DateTime.Parse(dateToCompare, provider);
		TimeSpan tsDaysDifference = DateTime.Now - dtDateToCompare;

		// Days truncates toward zero, so 23 hours past the date still gives 0 and counts as valid.
		return Convert.ToInt32(tsDaysDifference.Days);
	}

	/// <summary>
	/// Checks whether the supplied date is not later than the current date.
	/// </summary>
	/// <param name="dateToCompare">Date to compare.</param>
	public bool HasExpired(string dateToCompare)
	{
		System.Globalization.CultureInfo provider = System.Globalization.CultureInfo.CurrentCulture;
		DateTime _dateToCompare = DateTime.Parse(dateToCompare, provider);
		DateTime _currentDate = DateTime.Now;
		// Also true on the expiry day itself once midnight has passed, because the parsed date has
		// no time part.
		int result = DateTime.Compare(_dateToCompare, _currentDate);

		if (result <= 0)
			return true;
		else
			return false;
	}

	/// <summary>
	/// XORs the text with the defined key to either encrypt or decrypt it.
	/// </summary>
	/// <returns>The decrypt.</returns>
	/// <param name="textToEncrypt">Text to encrypt.</param>
	public string EncryptDecrypt(string textToEncrypt)
	{
		// XOR with the same key is its own inverse, so one method both encodes and decodes. For
		// example, 'A' (65) ^ 129 = 192, and 192 ^ 129 = 65.
		StringBuilder inSb = new StringBuilder(textToEncrypt);
		StringBuilder outSb = new StringBuilder(textToEncrypt.Length);
		char c;
		for (int i = 0; i < textToEncrypt.Length; i++)
		{
			c = inSb[i];
			// The key is public, so changing it in the Inspector makes existing files unreadable.
			c = (char)(c ^ key);
			outSb.Append(c);
		}
		return outSb.ToString();
	}
}
