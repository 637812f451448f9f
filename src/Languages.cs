/*
 * Loads six XML language files once into static tables and answers text lookups for the active
 * language. Awake parses each file's elements into key–value pairs. It then restores the saved
 * language from PlayerPrefs and sets a flag so later instances skip the work. ChangeLanguage
 * switches and saves the choice, and GetValueOf reads from the table of the active language.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using System.IO;

public class Languages : MonoBehaviour {

    /// <summary>
    /// Awake overwrites this with the saved value, which is 0 (English) when nothing has been
    /// saved.
    /// </summary>
    public static ActiveLanguage activeLanguage =  ActiveLanguage.Turkish;

    public enum ActiveLanguage
    {
        English,
        Turkish,
        French,
        Spanish,
        Italian,
        German
    }

    /// <summary>
    /// Static, so it outlives scene loads and stops the tables from being refilled, which would
    /// otherwise throw on duplicate keys.
    /// </summary>
    public static bool languageLoaded = false;


    /// <summary>
    /// One table per language, keyed by element name and holding each element's text.
    /// </summary>
    private static Dictionary<string, string> English = new Dictionary<string, string>();
    private static Dictionary<string, string> Turkish = new Dictionary<string, string>();
    private static Dictionary<string, string> French = new Dictionary<string, string>();
    private static Dictionary<string, string> Spanish = new Dictionary<string, string>();
    private static Dictionary<string, string> Italian = new Dictionary<string, string>();
    private static Dictionary<string, string> German = new Dictionary<string, string>();



	void Awake () 
	{
        if (languageLoaded)
        {
            return;
        }
			
		//-- read all the language and cache it
        TextAsset englishTextAsset = Resources.Load("English") as TextAsset;
        TextAsset turkishTextAsset = Resources.Load("Turkish") as TextAsset;
        TextAsset frenchTextAsset = Resources.Load("French") as TextAsset;
        TextAsset spanishTextAsset = Resources.Load("Spanish") as TextAsset;
        TextAsset italianTextAsset = Resources.Load("Italian") as TextAsset;
        TextAsset germanTextAsset = Resources.Load("German") as TextAsset;

        

        // A missing resource leaves the asset null and this line throws; the first Read consumes
        // the document's first node before the loop.
        XmlReader readerEnglish = XmlReader.Create(new MemoryStream(englishTextAsset.bytes));
        readerEnglish.Read();
        while (readerEnglish.Read())
        {
            if (readerEnglish.NodeType == XmlNodeType.Element)
            {
                // ReadElementContentAsString moves the reader past the element; Dictionary.Add
                // throws if a name repeats within one file.
                English.Add(readerEnglish.LocalName, readerEnglish.ReadElementContentAsString());
            }
        }


        XmlReader readerTurkish = XmlReader.Create(new MemoryStream(turkishTextAsset.bytes));
        readerTurkish.Read();
        while (readerTurkish.Read())
        {
            if (readerTurkish.NodeType == XmlNodeType.Element)
            {
                Turkish.Add(readerTurkish.LocalName, readerTurkish.ReadElementContentAsString());
            }
        }


        XmlReader readerFrench = XmlReader.Create(new MemoryStream(frenchTextAsset.bytes));
        readerFrench.Read();
        while (readerFrench.Read())
        {
            if (readerFrench.NodeType == XmlNodeType.Element)
            {
                French.Add(readerFrench.LocalName, readerFrench.ReadElementContentAsString());
            }
        }


        XmlReader readerSpanish = XmlReader.Create(new MemoryStream(spanishTextAsset.bytes));
        readerSpanish.Read();
        while (readerSpanish.Read())
        {
            if (readerSpanish.NodeType == XmlNodeType.Element)
            {
                Spanish.Add(readerSpanish.LocalName, readerSpanish.ReadElementContentAsString());
            }
        }

        XmlReader readerItalian = XmlReader.Create(new MemoryStream(italianTextAsset.bytes));
        readerItalian.Read();
        while (readerItalian.Read())
        {
            if (readerItalian.NodeType == XmlNodeType.Element)
            {
                Italian.Add(readerItalian.LocalName, readerItalian.ReadElementContentAsString());
            }
        }

        XmlReader readerGerman = XmlReader.Create(new MemoryStream(germanTextAsset.bytes));
        readerGerman.Read();
        while (readerGerman.Read())
        {
            if (readerGerman.NodeType == XmlNodeType.Element)
            {
                German.Add(readerGerman.LocalName, readerGerman.ReadElementContentAsString());
            }
        }


        
        //-- after load the langauges , init the game to games values
        activeLanguage = (ActiveLanguage)PlayerPrefs.GetInt("PopMyBubbles_Language");
        
        // Set only after every table and the saved language are in place.
        languageLoaded = true;
    }
	
	/// <summary>
	/// Changes the language.
	/// </summary>
	/// <param name="language">
	/// A <see cref="ActiveLanguage"/>
	/// </param>
	public static void ChangeLanguage(ActiveLanguage language)
	{
		activeLanguage = language;
        // Saved under the key Awake reads, so the choice is restored on the next run.
        PlayerPrefs.SetInt("PopMyBubbles_Language", (int)language);
	}
	

    /// <summary>
    /// Valid only after Awake has filled the tables; an absent key makes the indexer throw
    /// KeyNotFoundException.
    /// </summary>
    public static string GetValueOf(string key)
    {
        if (activeLanguage == ActiveLanguage.English)
        {
            return English[key];
        }else if(activeLanguage == ActiveLanguage.Turkish){
            return Turkish[key];
        }else if (activeLanguage == ActiveLanguage.French)
        {
            return French[key];
        }
        else if (activeLanguage == ActiveLanguage.Spanish)
        {
            // Spanish lookups also log the key and its value.
            Debug.Log(key + "  :  " + Spanish[key] );
            return Spanish[key];
        }
        else if (activeLanguage == ActiveLanguage.Italian)
        {
            return Italian[key];
        }
        else if (activeLanguage == ActiveLanguage.German)
        {
            return German[key];
        }
        else
        {
            // Reached only when the saved integer falls outside the enum's six values.
            return "LangExc";
        }
    }


}
