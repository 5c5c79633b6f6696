/*
 * Holds one record of the "layout_config" table: its visual style and locator lists for obstacles,
 * touch areas and decorations, plus a background. Clone builds a new object and clones each
 * locator, so changes to the copy's locators leave the original untouched.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TabTale;

public class LayoutConfigData : IConfigData
{	
	public string			id;

	public string			visualStyle = String.Empty;
	public List<LocatorDescription>			obstacleDescriptions = new List<LocatorDescription>();
	public List<LocatorDescription>			touchAreaDescriptions = new List<LocatorDescription>();
	public LocatorDescription				background = new LocatorDescription();
	public List<LocatorDescription>			decorationDescriptions = new List<LocatorDescription>();

	public string GetTableName(){
		return "layout_config";
	}

	public string GetId(){
		return id;
	}

	public IConfigData Clone()
	{
		LayoutConfigData obj = new LayoutConfigData();

		obj.id = id;
		obj.visualStyle = visualStyle;

		for (int i = 0 ; i < obstacleDescriptions.Count; i++)
		{
			obj.obstacleDescriptions.Add(obstacleDescriptions[i].Clone());
		}

		for (int i = 0 ; i < touchAreaDescriptions.Count; i++)
		{
			obj.touchAreaDescriptions.Add(touchAreaDescriptions[i].Clone());
		}

		for (int i = 0 ; i < decorationDescriptions.Count; i++)
		{
			obj.decorationDescriptions.Add(decorationDescriptions[i].Clone());
		}

		obj.background = background.Clone();

		return obj;
	}

	public bool IsBlob()
	{
		return true;
	}

	/// <summary>
	/// The log text carries only the id.
	/// </summary>
	public string ToLogString()
	{
		string str = "LayoutConfigData: id:" + this.id;

		return str;
	}
}
