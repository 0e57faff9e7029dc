/*
 * Supplies the monthly ratio of the rough charge against the same month of the previous year, in
 * percent, by passing the from/to range to the node's ratio query and returning its Hashtable
 * unchanged.
 */
using System;
using System.Collections;
using TELRALOR.EMML.Node;

namespace TELRALOR.EMML.Controls
{
	public class RoughlyChargeLastYearRatioDataItem : MonthlyDataItem
	{
		public RoughlyChargeLastYearRatioDataItem(EMNodeBase rootGroup)
			: base(rootGroup)
		{
		}

		public override string ToString()
		{
			return "概算料金前年同月比";
		}

		public override Hashtable GetData(EMNodeBase node, DateTime from, DateTime to)
		{
			return node.GetRoughlyChargeLastYearRatioData(from, to);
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
