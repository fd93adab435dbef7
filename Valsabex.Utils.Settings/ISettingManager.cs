namespace Valsabex.Utils.Settings
{
	using System;

	/// <summary>
	/// Store of the settings, handed in by the caller: a value per section and key, for all
	/// (General), for one customer, or for one user of a customer. GetSetting returns
	/// defaultValue when nothing is saved.
	/// </summary>
	public interface ISettingManager
	{
		string GetSetting(string section, string key, string defaultValue);
		string GetSetting(string section, Guid customerGuid, string key, string defaultValue);
		string GetSetting(string section, Guid customerGuid, Guid userGuid, string key, string defaultValue);
		void SaveSetting(string section, string key, string value);
		void SaveSetting(string section, Guid customerGuid, string key, string value);
		void SaveSetting(string section, Guid customerGuid, Guid userGuid, string key, string value);
	}
}
