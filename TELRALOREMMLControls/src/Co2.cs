/*
 * Defines four data items that supply CO2 figures: monthly, daily and hourly CO2 amounts in kg,
 * plus a monthly ratio against the same month of the previous year, in percent. Each item only
 * chooses which query on the given node to call with the from/to range, and returns that node's
 * Hashtable unchanged. ToString gives each item its label and Unit gives its unit caption. The
 * root group passed to each constructor goes straight to the base class.
 */
using System;
using System.Collections;
using TELRALOR.EMML.Node;

namespace TELRALOR.EMML.Controls
{
	internal class CO2MonthlyDataItem : MonthlyDataItem
	{
		public CO2MonthlyDataItem(EMNodeBase rootGroup)
			: base(rootGroup)
		{
		}

		public override string ToString()
		{
			return "月別CO2換算";
		}

		public override Hashtable GetData(EMNodeBase node, DateTime from, DateTime to)
		{
			return node.GetMonthlyCo2Data(from, to);
		}

		public override string Unit
		{
			get
			{
				return "単位: kg";
			}
		}
	}

	internal class CO2DailyDataItem : DailyDataItem
	{
		public CO2DailyDataItem(EMNodeBase rootGroup)
			: base(rootGroup)
		{
		}

		public override string ToString()
		{
			return "日別CO2換算";
		}

		public override Hashtable GetData(EMNodeBase node, DateTime from, DateTime to)
		{
			return node.GetDailyCo2Data(from, to);
		}

		public override string Unit
		{
			get
			{
				return "単位: kg";
			}
		}
	}

	internal class CO2HourlyDataItem : HourlyDataItem
	{
		public CO2HourlyDataItem(EMNodeBase rootGroup)
			: base(rootGroup)
		{
		}

		public override string ToString()
		{
			return "時間別CO2換算";
		}

		public override Hashtable GetData(EMNodeBase node, DateTime from, DateTime to)
		{
			return node.GetHourlyCo2Data(from, to);
		}

		public override string Unit
		{
			get
			{
				return "単位: kg";
			}
		}
	}

	/// <summary>
	/// This item is monthly like the monthly amount item but reports a percentage instead of kg,
	/// and the node computes the ratio itself.
	/// </summary>
	internal class CO2LastYearRatioDataItem : MonthlyDataItem
	{
		public CO2LastYearRatioDataItem(EMNodeBase rootGroup)
			: base(rootGroup)
		{
		}

		public override string ToString()
		{
			return "CO2換算前年同月比";
		}

		public override Hashtable GetData(EMNodeBase node, DateTime from, DateTime to)
		{
			return node.GetCo2LastYearRatioData(from, to);
		}

		public override string Unit
		{
			get
			{
				return "単位: %";
			}
		}
	}
}
