/*
 * Maps stored settings onto typed properties through attributes. A SettingsBase subclass exposes
 * section objects through properties tagged with SettingsSectionAttribute, and each section's own
 * properties carry SettingAttribute. The constructor keeps the sections whose mask overlaps the
 * requested section, caches their setting properties, and then calls Restore. Restore loads
 * strings into the properties, Commit saves the properties back as strings, and Export lists them
 * in a sorted DataTable.
 */
namespace Valsabex.Utils.Settings
{
	using System;
	using System.Linq;
	using System.Reflection;
	using System.Collections.Generic;
	using System.Data;
	using Valsabex.Common;
	using Valsabex.Utils.Extensions;

	/// <summary>
	/// Marks a section property as a stored setting. Each converter string names a public method on
	/// the section object's type. An empty or whitespace name keeps the default conversion.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class SettingAttribute : Attribute
	{
		public string Key { get; set; }
		public object DefaultValue { get; set; }
		public SettingsBase.SettingTypeEnum Type { get; set; }
		public string CommitConverter { get; set; } = "";
		public string RestoreConverter { get; set; } = "";
		public string ExportConverter { get; set; } = "";
		public string ExportDescription { get; set; } = "";
		public SettingAttribute(string key)
		{
			Key = key;
		}
	}
	public class SettingsBase
	{
		public enum ConverterDirectionEnum
		{
			Commit = 0,
			Restore,
			Export
		}
		public enum SettingTypeEnum
		{
			User = 0,
			Customer,
			General
		}
		protected readonly ISettingManager _settingMan;
		protected readonly User _user;
		public SectionEnum Section { get; }
		/// <summary>
		/// Maps each selected section property to the SettingAttribute-tagged properties of its
		/// type. Commit, Restore and Export all walk only this map.
		/// </summary>
		protected Dictionary<PropertyInfo, List<PropertyInfo>> _sections = new Dictionary<PropertyInfo, List<PropertyInfo>>();
		public SettingsBase(SectionEnum section, ISettingManager settingMan, User user)
		{
			Section = section; _settingMan = settingMan; _user = user;
			// A section is kept when its mask shares a bit with the requested section. For
			// example, mask General|Fmd (33) with section Fmd (32) gives 32 and is kept, while
			// section None (0) keeps nothing.
			var props = GetType().GetProperties()
				.Where(prop => Attribute.IsDefined(prop, typeof(SettingsSectionAttribute))
					&& (((Attribute.GetCustomAttribute(prop, typeof(SettingsSectionAttribute)) as SettingsSectionAttribute).Mask & section) != 0));
			foreach (var prop in props) 
				_sections[prop] = prop.PropertyType.GetProperties().Where(p => Attribute.IsDefined(p, typeof(SettingAttribute))).ToList();
			// Restore reads each section object through its property, so that object must already
			// exist here. A derived class's initializers run before this constructor, but its
			// constructor body runs only after it.
			Restore();
		}
		public void Commit()
		{
			foreach (var item in _sections)
			{
				var sectionAttr = Attribute.GetCustomAttribute(item.Key, typeof(SettingsSectionAttribute)) as SettingsSectionAttribute;
				string sectionName = sectionAttr.Name;
				object sectionValue = item.Key.GetValue(this);
				foreach (var settingProp in item.Value)
				{
					var settingAttr = settingProp.GetCustomAttribute<SettingAttribute>();
					var val = settingProp.GetValue(sectionValue);
					// The value is read before any converter runs; a null property value is saved
					// as null unless a commit converter is set, which gets the null itself.
					string valToCommit = val?.ToString();
					if (!string.IsNullOrWhiteSpace(settingAttr.CommitConverter))
						valToCommit = item.Key.PropertyType.GetMethod(settingAttr.CommitConverter).Invoke(sectionValue, new object[] { val }).ToString();
					// General settings use only the section and key. Customer settings add the
					// user's customer GUID, and User settings add both the customer GUID and the
					// user GUID.
					switch (settingAttr.Type)
					{
						case (SettingTypeEnum.General):
							_settingMan.SaveSetting(sectionName, settingAttr.Key, valToCommit);
							break;
						case (SettingTypeEnum.Customer):
							_settingMan.SaveSetting(sectionName, _user.CustomerGuid, settingAttr.Key, valToCommit);
							break;
						case SettingTypeEnum.User:
							_settingMan.SaveSetting(sectionName, _user.CustomerGuid, _user.UserGuid, settingAttr.Key, valToCommit);
							break;
					}
				}
			}
		}
		public void Restore()
		{
			foreach(var item in _sections)
			{
				var sectionAttr = Attribute.GetCustomAttribute(item.Key, typeof(SettingsSectionAttribute)) as SettingsSectionAttribute;
				string sectionName = sectionAttr.Name;
				object sectionValue = item.Key.GetValue(this);
				foreach (var settingProp in item.Value)
				{
					var settingAttr = settingProp.GetCustomAttribute<SettingAttribute>();
					string val = "";
					switch (settingAttr.Type)
					{
						case (SettingTypeEnum.General):
							val = _settingMan.GetSetting(sectionName, settingAttr.Key, settingAttr.DefaultValue?.ToString());
							break;
						case SettingTypeEnum.Customer:
							val = _settingMan.GetSetting(sectionName, _user.CustomerGuid, settingAttr.Key, settingAttr.DefaultValue?.ToString());
							break;
						case SettingTypeEnum.User:
							val = _settingMan.GetSetting(sectionName, _user.CustomerGuid, _user.UserGuid, settingAttr.Key, settingAttr.DefaultValue?.ToString());
							break;
					}
					// The stored string goes straight to the converter on the section instance.
					// Its return value is assigned to the property, so it must fit the property's
					// type.
					if (!string.IsNullOrWhiteSpace(settingAttr.RestoreConverter))
					{
						var method = item.Key.PropertyType.GetMethod(settingAttr.RestoreConverter);
						settingProp.SetValue(sectionValue, method.Invoke(sectionValue, new object[] { val }));
					}
					else
					{
						MethodInfo method;
						// Without a converter, a generic method is closed over the property's type
						// and called statically with the stored string and the attribute's raw
						// default. Enum properties use a different method from all other
						// properties.
						if (settingProp.PropertyType.IsEnum)
							method = typeof(gm).GetMethod("cEnumNull");
						else
							method = typeof(ConvertEx).GetMethod("ToTypeNull");
						method = method.MakeGenericMethod(new Type[] { settingProp.PropertyType });
						settingProp.SetValue(sectionValue, method.Invoke(null, new object[] { val, settingAttr.DefaultValue }));
					}
				}
			}
		}
		/// <summary>
		/// Builds one row per setting and then sorts the rows by section and then by key. ToTable
		/// copies the rows in the view's sorted order, while the original table stays unsorted.
		/// </summary>
		public DataTable Export()
		{
			var table = new DataTable("LocalSettings");
			table.Columns.Add("Sekcja", typeof(string));
			table.Columns.Add("Nazwa", typeof(string));
			table.Columns.Add("Wartość", typeof(string));
			table.Columns.Add("Opis", typeof(string));
			foreach (var item in _sections)
			{
				var sectionAttr = Attribute.GetCustomAttribute(item.Key, typeof(SettingsSectionAttribute)) as SettingsSectionAttribute;
				string sectionName = sectionAttr.Name;
				object sectionValue = item.Key.GetValue(this);
				foreach (var settingProp in item.Value)
				{
					var settingAttr = settingProp.GetCustomAttribute<SettingAttribute>();
					var val = settingProp.GetValue(sectionValue);
					string valStr = val?.ToString();
					if (!string.IsNullOrWhiteSpace(settingAttr.ExportConverter))
						valStr = item.Key.PropertyType.GetMethod(settingAttr.ExportConverter).Invoke(sectionValue, new object[] {val }).ToString();
					table.Rows.Add(
						sectionName,
						settingAttr.Key,
						valStr,
						settingAttr.ExportDescription
						);
				}
			}
			table.DefaultView.Sort = "Sekcja ASC, Nazwa ASC";
			return table.DefaultView.ToTable();
		}
		/// <summary>
		/// Each named section owns one bit, and All (255) sets all eight bits, so it overlaps every
		/// mask.
		/// </summary>
		public enum SectionEnum
		{
			None = 0,
			All = 255,
			General = 1,
			OptimizationDetail = 2,
			OptimizationGeneral = 4,
			MultiInstance = 8,
			Epruf = 16,
			Fmd = 32,
			Fablox = 64,
			Fakturownia = 128
		}
	}
	/// <summary>
	/// Name is the section name used for storage and export. Mask lists the sections in which this
	/// property is loaded.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class SettingsSectionAttribute : Attribute
	{
		public string Name { get; set; }
		public SettingsBase.SectionEnum Mask { get; set; }
		public SettingsSectionAttribute(string name, SettingsBase.SectionEnum mask)
		{
			Name = name;
			Mask = mask;
		}
	}
}
