// Stand-in for the maker's game framework: config and state data. Config tables are read by GameDB
// from Resources/Config/<table>.json (a JSON array of rows); a state model keeps its data as JSON in
// <persistentDataPath>/State/<name>.json, written on every change and read back by a new model.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace TabTale
{
	/// <summary>A row of a config table.</summary>
	public interface IConfigData
	{
		string GetTableName();
		string GetId();
		/// <summary>Whether the row is kept as one JSON blob rather than as columns; both read the same from a table file.</summary>
		bool IsBlob();
		string ToLogString();
		IConfigData Clone();
	}

	/// <summary>The data of a state model.</summary>
	public interface IStateData
	{
		string GetStateName();
		string ToLogString();
		IStateData Clone();
	}

	/// <summary>A closed interval of floats.</summary>
	[Serializable]
	public class Range
	{
		public float min;
		public float max;

		public Range() { }

		public Range(float min, float max)
		{
			this.min = min;
			this.max = max;
		}

		public float GetRandom() { return UnityEngine.Random.Range(min, max); }

		public Range Clone() { return new Range(min, max); }

		public override string ToString() { return "[" + min + ", " + max + "]"; }
	}

	[Serializable]
	public class Pair<A, B>
	{
		public A First;
		public B Second;

		public Pair() { }

		public Pair(A first, B second)
		{
			First = first;
			Second = second;
		}

		public override string ToString() { return "(" + First + ", " + Second + ")"; }
	}

	/// <summary>The local config database: one JSON file per table under Resources/Config.</summary>
	public class GameDB
	{
		public const string ConfigFolder = "Config";
		readonly Dictionary<string, string> _tables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		bool _initialized;

		/// <summary>Reads every table file of Resources/Config.</summary>
		public void InitLocalDB()
		{
			_tables.Clear();
			foreach (var table in Resources.LoadAll<TextAsset>(ConfigFolder)) _tables[table.name] = table.text;
			_initialized = true;
		}

		/// <summary>The rows of T's table, each read with the engine's JSON field rules; empty (and logged) when the table file is missing.</summary>
		public ICollection<T> LoadConfig<T>() where T : IConfigData, new()
		{
			if (!_initialized) InitLocalDB();
			string table = new T().GetTableName();
			var rows = new List<T>();
			string text;
			if (!_tables.TryGetValue(table, out text))
			{
				Debug.LogWarning("GameDB: no table file Resources/" + ConfigFolder + "/" + table + ".json; " + typeof(T).Name + " has no rows");
				return rows;
			}
			using (var doc = JsonDocument.Parse(text))
			{
				var root = doc.RootElement;
				if (root.ValueKind != JsonValueKind.Array)
				{
					Debug.LogError("GameDB: " + table + ".json is not a JSON array of rows");
					return rows;
				}
				foreach (var row in root.EnumerateArray())
					rows.Add(JsonUtility.FromJson<T>(row.GetRawText()));
			}
			return rows;
		}
	}

	/// <summary>A read-only table of config rows, loaded when the model is made.</summary>
	public class ConfigModel<T> where T : class, IConfigData, new()
	{
		protected ICollection<T> _configs;

		public ConfigModel()
		{
			var db = new GameDB();
			db.InitLocalDB();
			_configs = db.LoadConfig<T>();
		}

		/// <summary>The row with that id, or null.</summary>
		public T GetConfig(string id)
		{
			return _configs.FirstOrDefault(x => x.GetId() == id);
		}
	}

	/// <summary>
	/// State kept across runs: read when the model is made (saved file, else Resources/State/<name>.json,
	/// else the data class's defaults) and written to disk by Save() after every change.
	/// </summary>
	public class StateModel<T> where T : class, IStateData, new()
	{
		public const string StateFolder = "State";
		protected T _data;

		public StateModel()
		{
			_data = Load();
		}

		public static string StateDirectory { get { return Path.Combine(Application.persistentDataPath, StateFolder); } }

		protected string StateName { get { return _data != null ? _data.GetStateName() : new T().GetStateName(); } }

		public string FilePath { get { return Path.Combine(StateDirectory, StateName + ".json"); } }

		/// <summary>A copy of the current data.</summary>
		public T GetData() { return (T)_data.Clone(); }

		/// <summary>Writes the data to its state file.</summary>
		public virtual bool Save()
		{
			try
			{
				Directory.CreateDirectory(StateDirectory);
				var tmp = FilePath + ".tmp";
				File.WriteAllText(tmp, JsonUtility.ToJson(_data, true));
				if (File.Exists(FilePath)) File.Delete(FilePath);
				File.Move(tmp, FilePath);
				return true;
			}
			catch (Exception e)
			{
				Debug.LogError("StateModel: cannot save " + StateName + ": " + e.Message);
				return false;
			}
		}

		T Load()
		{
			var name = new T().GetStateName();
			var file = Path.Combine(StateDirectory, name + ".json");
			T data = null;
			try
			{
				if (File.Exists(file)) data = JsonUtility.FromJson<T>(File.ReadAllText(file));
				else
				{
					var initial = ResourceLoader.LoadText(StateFolder + "/" + name);
					if (initial != null) data = JsonUtility.FromJson<T>(initial);
				}
			}
			catch (Exception e)
			{
				Debug.LogError("StateModel: cannot read " + name + ": " + e.Message + "; starting from defaults");
			}
			// Kept as a copy, so the data class rebuilds whatever it derives from its saved fields.
			return data != null ? (T)data.Clone() : new T();
		}

		public override string ToString() { return GetType().Name + " " + _data.ToLogString(); }
	}
}
