using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Zenmetor.ContractKiller3.Reference;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// Reference tables read from JSON: {"tables": {"TypeName": [rows]}, "common": {key: value}}.
	/// A row field whose type is a Ref type holds the id of that row. Override patches from the
	/// patching schedule replace field values while their time range runs.
	/// </summary>
	public class Reference : IReference
	{
		public PatchingSchedule<Patch> patchingSchedule = new PatchingSchedule<Patch>();

		private readonly Dictionary<string, EntityRef> _byId = new Dictionary<string, EntityRef>();
		private readonly List<EntityRef> _all = new List<EntityRef>();
		private readonly Dictionary<Type, IList> _byType = new Dictionary<Type, IList>();
		private Dictionary<string, JToken> _common = new Dictionary<string, JToken>();

		public void ParseTables(Stream stream)
		{
			JObject root = JObject.Parse(new StreamReader(stream).ReadToEnd());
			List<KeyValuePair<EntityRef, JObject>> rows = new List<KeyValuePair<EntityRef, JObject>>();
			foreach (JProperty table in ((JObject)root["tables"]).Properties())
			{
				Type type = typeof(EntityRef).Assembly.GetType(typeof(EntityRef).Namespace + "." + table.Name);
				if (type == null || !typeof(EntityRef).IsAssignableFrom(type))
				{
					throw new FormatException("Unknown reference table " + table.Name);
				}
				foreach (JObject row in table.Value)
				{
					EntityRef entity = (EntityRef)Activator.CreateInstance(type);
					entity.id = (string)row["id"];
					_byId.Add(entity.id, entity);
					_all.Add(entity);
					rows.Add(new KeyValuePair<EntityRef, JObject>(entity, row));
				}
			}
			// Rows are filled once every row exists, so an id may name a row of any table.
			JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings { Converters = { new IdConverter(_byId) } });
			foreach (var row in rows)
			{
				using (JsonReader reader = row.Value.CreateReader())
				{
					serializer.Populate(reader, row.Key);
				}
			}
			JObject common = (JObject)root["common"];
			if (common != null)
			{
				_common = common.ToObject<Dictionary<string, JToken>>();
			}
			_byType.Clear();
		}

		public void ParsePatchingSchedule(Stream stream)
		{
			patchingSchedule = JsonConvert.DeserializeObject<PatchingSchedule<Patch>>(new StreamReader(stream).ReadToEnd());
		}

		/// <summary>
		/// Fills the per-type lists and applies the patches active now.
		/// </summary>
		public void postLoadProcess()
		{
			RefreshEntities();
		}

		/// <summary>
		/// Applies the patches active now to the rows; throws if a patch names an unknown row or
		/// field, or holds a value of the wrong type.
		/// </summary>
		public void RefreshEntities()
		{
			DateTime now = Env.serverTime.UtcNow;
			foreach (EntityRef entity in _all)
			{
				entity.patched.Clear();
			}
			foreach (PatchingSchedule<Patch>.OngoingPatch ongoing in patchingSchedule.GetOngoingPatches(now))
			{
				EntityRef entity = Get<EntityRef>(ongoing.patch.id);
				FieldInfo field = entity.GetType().GetField(ongoing.patch.property);
				if (field == null)
				{
					throw new FormatException("Override of unknown field " + ongoing.patch.property + " of " + entity.id);
				}
				entity.patched[field.Name] = ongoing.patch.value.ToObject(field.FieldType);
			}
		}

		/// <summary>
		/// The patch of this row's field that runs now, or null.
		/// </summary>
		public PatchingSchedule<Patch>.OngoingPatch GetPatchForProperty(string id, string property)
		{
			foreach (PatchingSchedule<Patch>.OngoingPatch ongoing in patchingSchedule.GetOngoingPatches(Env.serverTime.UtcNow))
			{
				if (ongoing.patch.id == id && ongoing.patch.property == property)
				{
					return ongoing;
				}
			}
			return null;
		}

		public T Get<T>(string id) where T : EntityRef
		{
			T entity = Find<T>(id);
			if (entity == null)
			{
				AppLogger.Error("Not found reference id: {0} for: {1}", id, typeof(T).Name);
			}
			return entity;
		}

		public T Find<T>(string id) where T : EntityRef
		{
			EntityRef entity;
			return (id != null && _byId.TryGetValue(id, out entity)) ? entity as T : null;
		}

		public List<T> GetAll<T>() where T : EntityRef
		{
			IList list;
			if (!_byType.TryGetValue(typeof(T), out list))
			{
				list = _all.FindAll(e => e is T).ConvertAll(e => (T)e);
				_byType[typeof(T)] = list;
			}
			return new List<T>((List<T>)list);
		}

		/// <summary>
		/// A common key's value, or null when the key is absent.
		/// </summary>
		public JToken GetCommon(string key)
		{
			JToken value;
			return _common.TryGetValue(key, out value) ? value : null;
		}

		/// <summary>
		/// Reads a row field that holds another row's id.
		/// </summary>
		private class IdConverter : JsonConverter
		{
			private readonly Dictionary<string, EntityRef> _byId;

			public IdConverter(Dictionary<string, EntityRef> byId)
			{
				_byId = byId;
			}

			public override bool CanWrite { get { return false; } }

			public override bool CanConvert(Type objectType)
			{
				return typeof(EntityRef).IsAssignableFrom(objectType);
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.Null)
				{
					return null;
				}
				string id = (string)reader.Value;
				EntityRef entity;
				if (!_byId.TryGetValue(id, out entity) || !objectType.IsInstanceOfType(entity))
				{
					throw new FormatException("Reference to unknown " + objectType.Name + " " + id);
				}
				return entity;
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}
		}
	}
}
