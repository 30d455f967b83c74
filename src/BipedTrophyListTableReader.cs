/*
 * Describes one trophy row with its name, image, grade, objective type and two parameter strings,
 * read through the base reader under the name BipedTrophyList.
 */
using System;
using UnityEngine;



[System.Serializable]
public class BipedTrophyListTableItem 
{
	public System.Int32 TrophyID;
	public System.String TrophyName;
	public System.String TrophyImage;
	public System.String Details;
	public System.String TrophyGrade;
	public System.Int32 ObjectiveType;
	public System.String Parameter1;
	public System.String Parameter2;
}

public class BipedTrophyListTableReader : SheetReaderWraper<BipedTrophyListTableItem>
{

	public override string GetTableName() {
		
		return "BipedTrophyList";
	}
}
