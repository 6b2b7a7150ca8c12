/*
 * Works out activation status by comparing a serialized key read through RegEdit with an install
 * record loaded by SettingsService.Load. The result is a CheckInfo holding days left, expiry date
 * and a coloured message. With no key, the result is not activated and Left stays -1. With no
 * install record, or with a code that doesn't match, the result is the trial countdown from the
 * registration date. With matching codes, the result is activated, counting down to the install
 * record's date. CheckMessage turns the flag and Left into the text and colour and returns the
 * flag.
 */
using System;

namespace Automation.Foundation {
	public class Product {
		/// <summary>
		/// For callers that need only the activated flag; the details are discarded.
		/// </summary>
		public static bool Check() {
			CheckInfo checkInfo;
			return Check(out checkInfo);
		}

		public static bool Check(out CheckInfo checkInfo) {
			checkInfo = new CheckInfo();
			checkInfo.Left = -1;
			checkInfo.ActiveDate = null;
			SettingsService settings = new SettingsService();

			string key = Common.RegEdit.Read(SettingsService.KeyKey, true);

			// An empty key returns with Left at -1 and no ActiveDate, which CheckMessage reports
			// as "Your activation period has expired."
			if (key == null || key.Length == 0) {
				return CheckMessage(false, ref checkInfo);
			}

			KeyCode registeredCode = Common.Serialization.DeserializeFromString<KeyCode>(key);

			checkInfo.RegCode = registeredCode.Code;
			checkInfo.RegDate = registeredCode.DateTime;
			checkInfo.Token = registeredCode.Token;

			//Installation record
			InstallOption installOption = settings.Load<InstallOption>();
			// No stored code means trial: Left is TrialPeriod (60) minus the days since
			// registration as counted by DateDiff, so registering 45 days ago gives 15, and
			// ActiveDate is the registration date plus 60 days.
			if (installOption.CodeBytes == null) {
				checkInfo.Left = SettingsService.TrialPeriod - Common.DateAndTime.DateDiff(Common.DateInterval.Day, checkInfo.RegDate, DateTime.Now);
				checkInfo.ActiveDate = checkInfo.RegDate.AddDays(SettingsService.TrialPeriod);
				return CheckMessage(false, ref checkInfo);
			}
			KeyCode installKeycode = Common.Serialization.DeserializeFromString<KeyCode>(Common.Encryption.UnprotectString(installOption.CodeBytes));
			checkInfo.ActiveDate = installKeycode.DateTime;
			// A code that doesn't match the registered one falls back to the same trial countdown
			// as a missing install record.
			if (installKeycode.Code != registeredCode.Code) {
				checkInfo.Left = SettingsService.TrialPeriod - Common.DateAndTime.DateDiff(Common.DateInterval.Day, checkInfo.RegDate, DateTime.Now);
				checkInfo.ActiveDate = checkInfo.RegDate.AddDays(SettingsService.TrialPeriod);
				return CheckMessage(false, ref checkInfo);
			}
			// If the install key gave no date, expiry defaults to one year after registration.
			if (!checkInfo.ActiveDate.HasValue) {
				checkInfo.ActiveDate = checkInfo.RegDate.AddYears(1);
			}
			// Left counts days from today's midnight, truncated toward zero: an expiry 10.5 days
			// ahead gives 10, and one half a day past gives 0, reported as expiring today.
			checkInfo.Left = (int)checkInfo.ActiveDate.Value.Subtract(DateTime.Today).TotalDays;
			return CheckMessage(true, ref checkInfo);
		}

		/// <summary>
		/// Picks the message from Left: below 0 expired, 0 today, 1 to WarningPeriod (15) a red
		/// countdown, above that green; so Left 15 is red and 16 is green.
		/// </summary>
		private static bool CheckMessage(bool activated, ref CheckInfo checkInfo) {
			checkInfo.Activated = activated;
			if (activated) {
				if (checkInfo.Left < 0) {
					checkInfo.Message = "Your product has expired.";
					checkInfo.MesageColor = "Red";
				}
				else if (checkInfo.Left == 0) {
					checkInfo.Message = "Your product is expiring today.";
					checkInfo.MesageColor = "Red";
				}
				else if (checkInfo.Left > 0 && checkInfo.Left <= SettingsService.WarningPeriod) {
					checkInfo.Message = "Your product is active. Activation will expire in " + checkInfo.Left.ToString() + " day(s)";
					checkInfo.MesageColor = "Red";
				}
				else {
					checkInfo.Message = "Your product is active. Activation will expire in " + checkInfo.Left.ToString() + " days.";
					checkInfo.MesageColor = "Green";
				}
			}
			else {
				if (checkInfo.Left < 0) {
					checkInfo.Message = "Your activation period has expired.";
					checkInfo.MesageColor = "Red";
				}
				else if (checkInfo.Left == 0) {
					checkInfo.Message = "Your activation period is expiring today.";
					checkInfo.MesageColor = "Red";
				}
				else if (checkInfo.Left > 0 && checkInfo.Left <= SettingsService.WarningPeriod) {
					checkInfo.Message = "Your activation period will expire in " + checkInfo.Left.ToString() + " day(s)";
					checkInfo.MesageColor = "Red";
				}
				else {
					checkInfo.Message = "Your activation period will expire in " + checkInfo.Left.ToString() + " days.";
					checkInfo.MesageColor = "Green";
				}
			}
			return activated;
		}
	}
}
