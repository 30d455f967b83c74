/*
 * Loads every JSON data table at startup and hands out typed readers for them. GetInstance builds
 * one shared instance on first use, and Init reads BipedData.json from the JsonData folder under
 * streaming assets. Each row of that file names another table. For each row, ReadGameDataSheet
 * builds a reader by reflection from the name plus "TableReader", reads that table's JSON file and
 * stores both in arrReader, keyed by reader type. Only after every file is read does it parse each
 * stored text, and the Get...TableReader methods then look readers up by type.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Networking;

public class ExcelDataManager{
	
	private static ExcelDataManager excelDataMgr;
	private string dataPath;
	string strContent = "";

	/// <summary>
	/// Keyed by the reader's runtime type, so each reader class holds one table; a later row naming
	/// the same table is dropped by AddSheetData.
	/// </summary>
	private Dictionary<System.Type , ReaderData> arrReader = new Dictionary<System.Type, ReaderData>();
	
	
	private ReaderData FindReaderData(System.Type type)
	{
		if (arrReader.ContainsKey(type))
			return  arrReader[type];

		return null;
	}
	
	private const string strDataFile = "BipedData";
	
	#region sheet data
	
	/// <summary>
	/// Reader for the index table, kept apart from arrReader, so GetBipedDataTableReader finds a
	/// reader only if the index table also lists BipedData as one of its rows.
	/// </summary>
	BipedDataTableReader bipedDataReader;

	#endregion


	private class ReaderData
	{
		public SheetReaderBase sheetData; // 生成的类实例
		public string jsonData; 
	}

	///////////////////////////////////////////////////////////////////////////////////////////////////////

	public BipedDataTableReader GetBipedDataTableReader(){

		return (GetSheetRead(typeof(BipedDataTableReader)) as BipedDataTableReader);
	}

	public BipedTrophyListTableReader GetBipedTrophyListTableReader(){

		return (GetSheetRead(typeof(BipedTrophyListTableReader)) as BipedTrophyListTableReader);
	}


	public GameCmdDataTableReader GetGameCmdDataTableReader(){
		
		return (GetSheetRead(typeof(GameCmdDataTableReader)) as GameCmdDataTableReader);
	}

	public LevelDataTableReader GetLevelDataTableReader(){

		return (GetSheetRead(typeof(LevelDataTableReader)) as LevelDataTableReader);
	}

	public LevelGroupDataTableReader GetLevelGroupDataTableReader(){
		
		return (GetSheetRead(typeof(LevelGroupDataTableReader)) as LevelGroupDataTableReader);
	}

	public LoadingViewDataTableReader GetLoadingViewDataTableReader(){
		
		return (GetSheetRead(typeof(LoadingViewDataTableReader)) as LoadingViewDataTableReader);
	}


	public NoticeDataTableReader GetNoticeDataTableReader(){
		
		return (GetSheetRead(typeof(NoticeDataTableReader)) as NoticeDataTableReader);
	}

	public OutfitDataTableReader GetOutfitDataTableReader(){
		
		return (GetSheetRead(typeof(OutfitDataTableReader)) as OutfitDataTableReader);
	}

	public QuickMessageDataTableReader GetQuickMessageDataTableReader(){
		
		return (GetSheetRead(typeof(QuickMessageDataTableReader)) as QuickMessageDataTableReader);
	}

	public SavePointTableReader GetSavePointTableReader(){
		
		return (GetSheetRead(typeof(SavePointTableReader)) as SavePointTableReader);
	}

	public StoreDataTableReader GetStoreDataTableReader(){
		
		return (GetSheetRead(typeof(StoreDataTableReader)) as StoreDataTableReader);
	}

	public SubLevelConfigTableReader GetSubLevelConfigTableReader(){
		
		return (GetSheetRead(typeof(SubLevelConfigTableReader)) as SubLevelConfigTableReader);
	}

	public SubtitleDataTableReader GetSubtitleDataTableReader(){
		
		return (GetSheetRead(typeof(SubtitleDataTableReader)) as SubtitleDataTableReader);
	}

	public SuitDataTableReader GetSuitDataTableReader(){
		
		return (GetSheetRead(typeof(SuitDataTableReader)) as SuitDataTableReader);
	}
	public TutorialDataTableReader GetTutorialDataTableReader(){
		
		return (GetSheetRead(typeof(TutorialDataTableReader)) as TutorialDataTableReader);
	}

	public static ExcelDataManager GetInstance()
	{   
		if(excelDataMgr == null)
		{
			excelDataMgr = new ExcelDataManager();
			// Init runs right after construction, so the first caller waits until every table file
			// has been read and parsed.
			excelDataMgr.Init();
		}
		
		return excelDataMgr;
	}

	private void Init()
	{
		dataPath = Application.streamingAssetsPath + "/JsonData/";
		
		bipedDataReader = new BipedDataTableReader();
		
		ReadBipedData();
		
	}

	private void AddSheetData(ReaderData data)
	{
		// data.sheetData is null when no reader class matched; such entries are skipped.
		if (data.sheetData == null)
			return;
		System.Type type = data.sheetData.GetType();

		if(type != null && !arrReader.ContainsKey(type))
			arrReader.Add (type, data);
	}
	
	private void CreateSheetReader(string strDataName, ref ReaderData data)
	{
		if(strDataName.Length > 0)
		{
			// For example, a name of LevelData gives LevelDataTableReader; Type.GetType with no
			// assembly name searches the calling assembly and the core library, and with false it
			// returns null instead of throwing when nothing matches.
			System.Type dataClass = System.Type.GetType(strDataName + "TableReader",false);
			if(dataClass != null)
			{
				// A class of that name that does not derive from SheetReaderBase leaves sheetData
				// null.
				if(dataClass.IsSubclassOf(typeof(SheetReaderBase)))
					data.sheetData = System.Activator.CreateInstance(dataClass) as SheetReaderBase;
			}
		}
	}
	
	private void ReadBipedData()
	{
		strContent = "";

		string filePath = dataPath + strDataFile + ".json";
		// Paths that carry a URL scheme cannot be read with File, so they are fetched with
		// UnityWebRequest; the empty loop spins until the request is done, keeping the whole load
		// synchronous.
		if(filePath.Contains("://"))
        {
			UnityWebRequest www = UnityWebRequest.Get(filePath);
			UnityWebRequestAsyncOperation request = www.SendWebRequest();
			while (!request.isDone)
			{

			}
			strContent = www.downloadHandler.text;
		}
		else
        {
			strContent = File.ReadAllText(filePath);
		}
		  
		
		// An empty index file loads no other table, and every Get...TableReader method then
		// returns null.
		if(strContent !=null && !strContent.Equals(""))
		{
			bipedDataReader.LoadSheetData(strContent);
			ReadGameDataSheet();
		}
	}
	
	
	private void ReadGameDataSheet() {

		int sheetNum = bipedDataReader.GetSheetDataLength();
		for(int index = 0; index < sheetNum; ++index)
		{
			// Rows are looked up by id, not by position, so the ids are taken to run from 1 to the
			// row count; with 3 rows, ids 1, 2 and 3 are read.
			BipedDataTableItem item = bipedDataReader.GetBipedData_byID(index + 1);
			
			ReaderData data = new ReaderData();
			CreateSheetReader(item.jsonDataName, ref data);
			
			string filePath = dataPath + item.jsonDataName + ".json";
			
			if (filePath.Contains("://"))
			{
				UnityWebRequest www = UnityWebRequest.Get(filePath);
				UnityWebRequestAsyncOperation request = www.SendWebRequest();
				while (!request.isDone)
				{

				}
				strContent = www.downloadHandler.text;
			}
			else
			{		
				strContent = File.ReadAllText(filePath);
			}
			
			// strContent is shared with ReadBipedData and IsFileRead, so after this loop it holds
			// the last table file read.
			data.jsonData = strContent;
			
			AddSheetData(data);
		}


		// Parsing waits until all files are read, and it skips entries that have no text or no
		// reader.
		foreach (KeyValuePair<System.Type, ReaderData> kvp in arrReader)
        {
			if(kvp.Value.jsonData != null && kvp.Value.sheetData != null)
				kvp.Value.sheetData.LoadSheetData(kvp.Value.jsonData);

		}



	}

	bool IsFileRead()
	{
		return !strContent.Equals("");
	}

	bool IsBipedDataReady()
	{
		return bipedDataReader.GetSheetDataLength() > 0;
	}

	/////////////////////////////////////////////////////////////////////////////////////////////////////////////// 
	#region Get Sheet Reader

	SheetReaderBase GetSheetRead(System.Type type)
	{
		if(arrReader.ContainsKey(type)){
			return arrReader[type].sheetData;
		}

		return null;
	}
	#endregion

	public void ReloadExcelData()
    {
		ResetDataManager();
	}

	/// <summary>
	/// Drops every reader and the index reader, then rebuilds them through Init, which reads all
	/// files again; reader objects fetched earlier still hold their old rows.
	/// </summary>
	public void ResetDataManager()
    {
		dataPath = "";
		bipedDataReader = null;

		strContent = "";
		arrReader.Clear();
		
		Init();
	}
}
