/*
 * Wraps ASP.NET profile access; Create yields a per-user wrapper with named properties and Save.
 */
using System;
using System.Web.Profile;

namespace Ralsatra.GalteLin.Wrapper
{
	public interface IProfileBaseWrapper
	{
		IProfileBaseWrapper Create(string userName);

		void Save();

		object GetPropertyValue(string propertyName);

		void SetPropertyValue(string propertyName, Object value);
	}
}
