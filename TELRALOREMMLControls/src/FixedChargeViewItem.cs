/*
 * Offers two fixed-charge data models on one root node, monthly and last-year ratio, with monthly
 * selected at first.
 */
using TELRALOR.EMML.Controls;
using TELRALOR.EMML.Node;

namespace TELRALOR.EMML.Controls
{
    public class FixedChargeViewItem : DataViewItem
    {
        public FixedChargeViewItem(EMNodeBase root)
        {
            _dataModels = new NodeDataModel[]
			{
				new FixedChargeMonthlyDataItem(root),
				new FixedChargeLastYearRatioDataItem(root)
			};
            _selectedModel = _dataModels[0];
        }
    }
}
