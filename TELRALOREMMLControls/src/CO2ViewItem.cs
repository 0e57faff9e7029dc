/*
 * Offers four CO2 data models on one root node (monthly, daily, hourly and last-year ratio), with
 * the monthly one selected at first.
 */
using TELRALOR.EMML.Controls;
using TELRALOR.EMML.Node;

namespace TELRALOR.EMML.Controls
{
	public class CO2ViewItem : DataViewItem
	{
        public CO2ViewItem(EMNodeBase root)
        {
            _dataModels = new NodeDataModel[]
			{
				new CO2MonthlyDataItem(root),
                new CO2DailyDataItem(root),
                new CO2HourlyDataItem(root),
                new CO2LastYearRatioDataItem(root)
			};
            _selectedModel = _dataModels[0];
        }
	}
}
