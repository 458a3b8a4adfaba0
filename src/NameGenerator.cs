/*
 * Loads named word lists from names.txt in the base content folder at construction and builds
 * random names by joining entries picked from those lists. The file is read as a series of
 * "category { entries }" blocks. ParseNameBank turns these into a jagged array plus a dictionary
 * from category name to row. GetName picks one entry at random. For an unknown or empty category
 * it logs the problem and returns "ERROR", which then appears inside the generated name.
 */
using System;
using System.Collections.Generic;
using privalia;

namespace privalia
{
public class NameGenerator
{
	private const string NAMEFILE = "names.txt";
	
	//index for name bank name e.g. lastname : 1
	private Dictionary<string, int> nameDictionary;
	//name bank data e.g. nameBank[1][n] 
	private string[][] nameBank;

	public NameGenerator()
	{
		LoadNameFile();
	}
	
	private void LoadNameFile()
	{
		string fileContents = Helpers.GetFileContents(Helpers.ContentPath(Globals.BASEDIR, NAMEFILE));
		// A missing or empty file only logs, leaving nameBank and nameDictionary unset.
		if(fileContents == null || fileContents.Length <= 0) 
		{
			Helpers.WriteLog("Error: cannot access base/names.txt");
			return;	
		}
		fileContents = Helpers.RemoveEmptyLines(fileContents); 
		fileContents += "     ";
		
		nameBank = ParseNameBank(fileContents);
	}
	
	/// <summary>
	/// Repeatedly takes the text before the next "{" as a category name and the text up to the
	/// following "}" as its entries. For example, "animal{...} person{...}" gives animal at row 0
	/// and person at row 1.
	/// </summary>
	private string[][] ParseNameBank(string fileContents)
	{
		List<string> nameList = new List<string>();
		List<string[]> bankList = new List<string[]>();
		bool process = true;
		int index;
		string name;
		int endIndex;
		string block;
		string[] entries;
		while(process)
		{
		  // When no further "{" is found the loop ends, and any text after the last "}" is
		  // ignored.
		  index = fileContents.IndexOf("{", StringComparison.CurrentCultureIgnoreCase);
		  if(index < 0) 
		  process = false;
		  else
		  {
			name = fileContents.Substring(0, index);
			name = name.Trim();
			nameList.Add(name);
			// Cutting through each bracket keeps later IndexOf calls searching only unread text.
			fileContents = fileContents.Remove(0, index+1);
			endIndex = fileContents.IndexOf("}", StringComparison.CurrentCultureIgnoreCase);
			// A missing "}" stops parsing and drops the category name that was just added, so the
			// name and bank lists keep the same length.
			if(endIndex < 0)
			{
				Helpers.WriteLog("Error: content/data/names.txt has a missing end bracket.");
				nameList.RemoveAt(nameList.Count - 1);
				process = false;	
			}
			else
			{
				block = fileContents.Substring(0,endIndex);
				// Helpers.CommentStrip turns the raw block text into the entry array stored for
				// this category.
				entries = Helpers.CommentStrip(block);
				bankList.Add(entries);
				fileContents = fileContents.Remove(0, endIndex+1);
			}
		  }
		}
        // Compares every pair while ignoring case, so "Person" and "person" count as duplicates
        // and the whole bank is rejected with null.
        for(int i = 0; i < nameList.Count; i++)
        for(int j = 0; j < nameList.Count; j++)
        if(i == j) continue;
        else if(String.Compare(nameList[i], nameList[j], true) == 0)
        {
            Helpers.WriteLog("Error: content/data/names.txt has duplicate name categories.");
            return null;
        }
		// Rows are copied into a fresh jagged array indexed the same as nameList, so row n belongs
		// to the nth category.
		string[][] new_nameBank = new string[nameList.Count][];
		for(int n = 0; n < new_nameBank.Length; n++)
		{
			new_nameBank[n] = new string[bankList[n].Length];
			for(int s = 0; s < new_nameBank[n].Length; s++)
				new_nameBank[n][s] = bankList[n][s];
		}
		
		// The dictionary is built only after the duplicate check passes.
		nameDictionary = new Dictionary<string, int>();
		for(int i = 0; i < nameList.Count; i++) nameDictionary.Add(nameList[i], i);
		
		return new_nameBank;
	}
	
	//Returns a random entry from the given category
	public string GetName(string category)
	{
		int key = Helpers.GetDictionaryIndex(category, nameDictionary);
		if(key < 0)
		{
			string error = String.Format("Error: name generator missing category \"{0}\"", category);
			Helpers.WriteLog(error);
			return "ERROR";
		}
		
		int total = nameBank[key].Length;
		if(total <= 0)
		{
			string error = String.Format("Error: name generator category \"{0}\" is empty.", category);
			Helpers.WriteLog(error);
			return "ERROR";
		}
		
        int selection = Helpers.RandInt(0, total);
        
        return nameBank[key][selection];
	}

	public string GeneratePersonName()
	{
		// Selections 0, 1 and 2 choose the first three patterns; any other value gives "person the
		// animal".
		int selection = Helpers.RandInt(0, 5);
		string returnString;
		if(selection <= 0)
			returnString = GetName("person") + " " + GetName("person");
		else if(selection == 1)
			returnString = GetName("adjective") + " " + GetName("person");
		else if(selection == 2)
			returnString = GetName("adjective") + " " + GetName("animal");
		else
			returnString = GetName("person") + " the " + GetName("animal");
		return returnString.ToUpper();
	}
	
	public string GenerateCityName()
	{
		string final = String.Empty;
		final += GetName("cityprefix") + " ";
		// Two cityname entries are joined with no space, then passed through
		// Helpers.GetSentenceCase to form one word.
		string localname = GetName("cityname") + GetName("cityname");
		localname = Helpers.GetSentenceCase(localname); 
		return final + localname;
	}
	
	public string GeneratePlanetName()
	{
		string localname = GetName("cityname") + GetName("cityname");
		localname = Helpers.GetSentenceCase(localname); 
		return localname;
	}
	
	public string GenerateBuildingName()
	{
		// Three patterns put an adjective, an animal or a possessive person before a building
		// word; the result is upper-cased.
		int selection = Helpers.RandInt(0, 3);
		string returnString;
		if(selection <= 0)
			returnString = GetName("adjective") + " " + GetName("building");
		else if(selection == 1)
			returnString = GetName("animal") + " " + GetName("building");
		else
			returnString = GetName("person") + "'s " + GetName("building");
		return returnString.ToUpper();
    }
    
    public string GenerateAssociateName()
    {
        string name = String.Format("{0} ({1})", GetName("person"), GetName("associate"));
        return name.ToUpper();
    }
    
    public string GenerateInjuryName()
    {
        string name = String.Format("{0} {1}", GetName("medical_adjective"), GetName("medical_noun"));
        return name.ToUpper();
    }
}
}
