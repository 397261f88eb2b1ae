/*
 * Exposes read-only security settings: expiration and auto-lock spans, application identity, a
 * password-rule switch and the license result.
 */
using System;

namespace Ralsatra.GalteLin.Services
{
	public interface ISecurityConfiguration
	{
		TimeSpan PasswordExpirationRange { get; }

		TimeSpan AutoLockTimeSpan { get; }

		string ApplicationName { get; }

		Uri ApplicationNameIcon { get; }

		string ApplicationVersion { get; }

		bool UseCLIACompliantPasswordRules { get; }

		bool LicenseCheckPassed { get; }
	}
}
