/*
 * Holds the output folder and the on/off settings for each log file, in a form that XmlSerializer
 * can read and write under a "Log" root element. The constructor sets a default folder, and loaded
 * XML then overwrites whatever values it contains. GetEnabledCount reads the Enabled flag of every
 * log-file field and returns how many are switched on.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;

namespace TELRALOR.EMML
{
	[XmlRoot("Log")]
	public class LogSettings {

		/// <summary>
		/// Each field is created with its own label string and false. XmlSerializer uses the field
		/// name as the XML element name, so renaming any of these fields, including the "rouch"
		/// ones, changes the element names. Saved files that use the old names would then no longer
		/// fill that field.
		/// </summary>
		public TELRALOR.EMML.Controls.LogFileSettings energyMonthlyLogFile = new TELRALOR.EMML.Controls.LogFileSettings("月別電力使用量", false);
        public TELRALOR.EMML.Controls.LogFileSettings energyIntegralityLogFile = new TELRALOR.EMML.Controls.LogFileSettings("月別積算電力量", false);
        public TELRALOR.EMML.Controls.LogFileSettings energyDailyAverageLogFile = new TELRALOR.EMML.Controls.LogFileSettings("月別日平均電力使用量", false);
        public TELRALOR.EMML.Controls.LogFileSettings energyWorkdayAverageLogFile = new TELRALOR.EMML.Controls.LogFileSettings("月別稼働日平均電力使用量", false);
        public TELRALOR.EMML.Controls.LogFileSettings energyLastYearRatioLogFile = new TELRALOR.EMML.Controls.LogFileSettings("電力量前年同月比", false);
		public TELRALOR.EMML.Controls.LogFileSettings energyDailyLogFile = new TELRALOR.EMML.Controls.LogFileSettings("日別電力使用量", false);
		public TELRALOR.EMML.Controls.LogFileSettings energyHourlyLogFile = new TELRALOR.EMML.Controls.LogFileSettings("時間別電力使用量", false);
		public TELRALOR.EMML.Controls.LogFileSettings energyMonthlyZoneLogFile = new TELRALOR.EMML.Controls.LogFileSettings("月別時間帯電力使用量", false);
		public TELRALOR.EMML.Controls.LogFileSettings energyDailyZoneLogFile = new TELRALOR.EMML.Controls.LogFileSettings("日別時間帯電力使用量", false);
        public TELRALOR.EMML.Controls.LogFileSettings energyInstantaneousLogFile = new TELRALOR.EMML.Controls.LogFileSettings("瞬時電力", false);
        public TELRALOR.EMML.Controls.LogFileSettings energyDemandPeekLogFile = new TELRALOR.EMML.Controls.LogFileSettings("月別最大デマンド電力", false);
		public TELRALOR.EMML.Controls.LogFileSettings energyMonthlyTargetRatioLogFile = new TELRALOR.EMML.Controls.LogFileSettings("月別目標値比", false);
		public TELRALOR.EMML.Controls.LogFileSettings co2MonthlyLogFile = new TELRALOR.EMML.Controls.LogFileSettings("月別CO2換算", false);
        public TELRALOR.EMML.Controls.LogFileSettings co2DailyLogFile = new TELRALOR.EMML.Controls.LogFileSettings("日別CO2換算", false);
        public TELRALOR.EMML.Controls.LogFileSettings co2HourlyLogFile = new TELRALOR.EMML.Controls.LogFileSettings("時間別CO2換算", false);
        public TELRALOR.EMML.Controls.LogFileSettings co2LastYearRatioLogFile = new TELRALOR.EMML.Controls.LogFileSettings("CO2換算前年同月比", false);
		public TELRALOR.EMML.Controls.LogFileSettings roughChargeMonthlyLogFile = new TELRALOR.EMML.Controls.LogFileSettings("月別概算料金", false);
        public TELRALOR.EMML.Controls.LogFileSettings rouchChargeDailyLogFile = new TELRALOR.EMML.Controls.LogFileSettings("日別概算料金", false);
        public TELRALOR.EMML.Controls.LogFileSettings rouchChargeHourlyLogFile = new TELRALOR.EMML.Controls.LogFileSettings("時間別概算料金", false);
		public TELRALOR.EMML.Controls.LogFileSettings rouchChargeMonthlyZoneLogFile = new TELRALOR.EMML.Controls.LogFileSettings("月別時間帯概算料金", false);
		public TELRALOR.EMML.Controls.LogFileSettings rouchChargeDailyZoneLogFile = new TELRALOR.EMML.Controls.LogFileSettings("日別時間帯概算料金", false);
		public TELRALOR.EMML.Controls.LogFileSettings rouchChargeLastYearRatioLogFile = new TELRALOR.EMML.Controls.LogFileSettings("概算料金前年同月比", false);

		/// <summary>
		/// This field is private, so it is serialized through the public Folder property instead.
		/// </summary>
		private string folder;


		/// <summary>
		/// XmlSerializer needs this parameterless constructor. It runs before the XML is read, so a
		/// file with no Folder element keeps this default: the Personal special folder joined with
		/// Application.ProductName.
		/// </summary>
		public LogSettings() {
			folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Application.ProductName);
		}

		/// <summary>
		/// The setter does no checking, so whatever the XML or the caller supplies, null included,
		/// is stored as given.
		/// </summary>
		public string Folder {
			get { return folder; }
			set { folder = value; }
		}

		/// <summary>
		/// Each of the 22 fields adds 1 if it is enabled and 0 if not, so the result runs from 0 to
		/// 22. For example, if only the monthly energy and monthly CO2 logs are on, the result is
		/// 2. A new log-file field is not counted until a term for it is added to this sum.
		/// </summary>
		public int GetEnabledCount() {
			return
				(energyMonthlyLogFile.Enabled ? 1 : 0) +
                (energyIntegralityLogFile.Enabled ? 1 : 0) +
                (energyDailyAverageLogFile.Enabled ? 1 : 0) +
                (energyWorkdayAverageLogFile.Enabled ? 1 : 0) +
                (energyLastYearRatioLogFile.Enabled ? 1 : 0) +
				(energyDailyLogFile.Enabled ? 1 : 0) +
				(energyHourlyLogFile.Enabled ? 1 : 0) +
				(energyMonthlyZoneLogFile.Enabled ? 1 : 0) +
				(energyDailyZoneLogFile.Enabled ? 1 : 0) +
                (energyInstantaneousLogFile.Enabled ? 1 : 0) +
                (energyDemandPeekLogFile.Enabled ? 1 : 0) +
				(energyMonthlyTargetRatioLogFile.Enabled ? 1 : 0) +
				(co2MonthlyLogFile.Enabled ? 1 : 0) +
                (co2DailyLogFile.Enabled ? 1 : 0) +
                (co2HourlyLogFile.Enabled ? 1 : 0) +			
				(co2LastYearRatioLogFile.Enabled ? 1 : 0) +
				(roughChargeMonthlyLogFile.Enabled ? 1 : 0) +
                (rouchChargeDailyLogFile.Enabled ? 1 : 0) +
                (rouchChargeHourlyLogFile.Enabled ? 1 : 0) +
				(rouchChargeMonthlyZoneLogFile.Enabled ? 1 : 0) +
				(rouchChargeDailyZoneLogFile.Enabled ? 1 : 0) +
				(rouchChargeLastYearRatioLogFile.Enabled ? 1 : 0);
		}
	}
}
