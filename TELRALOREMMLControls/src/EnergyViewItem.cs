/*
 * Offers twelve energy data models on one root node, from monthly, daily and hourly values to
 * time-zone, average, ratio, instantaneous and demand views. Monthly energy is selected at first.
 */
using TELRALOR.EMML.Controls;
using TELRALOR.EMML.Node;

namespace TELRALOR.EMML.Controls
{
    public class EnergyViewItem : DataViewItem
    {
        public EnergyViewItem(EMNodeBase root)
        {
            _dataModels = new NodeDataModel[]
			{
				new EnergyMonthlyDataItem(root),
				new IntegralityMonthlyDataItem(root),
                new EnergyAverageByDaysDataItem(root),
                new EnergyAverageByWorkdaysDataItem(root),
                new EnergyLastYearRatioDataItem(root),
                new EnergyDailyDataItem(root),
                new EnergyHourlyDataItem(root),
				new EnergyMonthlyTimeZoneDataItem(root),
                new EnergyDailyTimeZoneDataItem(root),
				new InstantaneousDataItem(root),
				new DemandMonthlyDataItem(root),
                new MonthlyTargetRatioDataItem(root)
			};
            // The array order is the order that AvailableModels returns.
            _selectedModel = _dataModels[0];
        }

    }
}
