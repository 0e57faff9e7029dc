/*
 * Offers six charge data models on one root node: monthly, daily, hourly, two by zone and a
 * last-year ratio. The monthly one is selected at first.
 */
using TELRALOR.EMML.Controls;
using TELRALOR.EMML.Node;

namespace TELRALOR.EMML.Controls
{
    public class RoughlyChargeViewItem : DataViewItem
    {
        public RoughlyChargeViewItem(EMNodeBase root)
        {
            _dataModels = new NodeDataModel[]
			{
				new RoughlyChargeMonthlyDataItem(root),
                new RoughlyChargeDailyDataItem(root),
                new RoughlyChargeHourlyDataItem(root),
				new RoughlyChargeMonthlyZoneDataItem(root),
                new RoughlyChargeDailyZoneDataItem(root),
                new RoughlyChargeLastYearRatioDataItem(root)
			};
            _selectedModel = _dataModels[0];
        }
    }
}
