/*
 * EMGroup is a tree node with no device of its own. Its device-facing members return null or a
 * default value, or do nothing, and its data filter is built from its children's filters.
 * DivideCharge splits a charge down the tree. The public overload reads this group's energy for
 * one month and opens a write connection. The connection overload rescales the incoming charge by
 * this group's share of energy and passes it on to each child. Both overloads raise OnUpdate
 * naming the parent.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml.Serialization;
using System.Text;
using Welvalio.EM;
using TELRALOR.EMML.Node;

namespace TELRALOR.EMML
{
	public class EMGroup : EMNode
	{
		public EMGroup(string name, EMNode parent)	: base("group", name, "G", null, parent)
		{
		}

        public EMGroup()
        {
        }

		//-----------
		// 動的メソッド
		//-----------
		public override string Type
		{
			get
			{
				return("G");
			}
		}
		
		/// <summary>
		/// The setter discards the value and the getter always returns null, so a group is never
		/// addressed directly.
		/// </summary>
		public override string Address
		{
			set {}
			get
			{
				return(null);
			}
		}
		
		public override string ProductCode
		{
			get
			{
				return null;
			}
		}

		public override string ProductVersion
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// A group has no readings of its own, so this returns the default DateTime, which is
		/// DateTime.MinValue.
		/// </summary>
		public override DateTime LastDataTime
		{
			get
			{
				return new DateTime();
			}
		}

        /// <summary>
        /// The address argument is ignored. Only the name changes.
        /// </summary>
        public override void ChangeName ( string name, string address)
		{
			this.Name = name;

			OnUpdate ( new NodeEventArgs ( this.Parent, null ) );
		}

		/// <summary>
		/// Joins the non-empty child phrases with " OR " and skips the empty ones, so no OR is left
		/// dangling. For example, children giving "A", "" and "B" produce "A OR B". With no
		/// children, or only empty phrases, the result is "".
		/// </summary>
		internal override string GetWherePhrase()
		{
			StringBuilder where = new StringBuilder();

            for (int i = 0; i < this._children.Count; ++i)
            {
                EMNode child = (this._children[i] as EMNode);

                string wherePart = child.GetWherePhrase();

                if (wherePart.Length != 0)
                {
                    if (where.Length != 0)
                        where.Append(" OR ");

                    where.Append(wherePart);
                }
            }

			return where.ToString();
		}

        /// <summary>
        /// These EMonitor operations have no device to act on, so they do nothing for a group.
        /// </summary>
        public override void GetDataFromEMonitor(object parameter)
        {
        }

        public override void SetChargeForEMonitor(DateTime time)
        {
        }

        public override void ResetChargeForEMonitor(DateTime time)
        {
        }

        public override void ResetIntegralityForEMonitor(int dummy)
        {
        }

        public override void SendTimeForEMonitor(DateTime time)
        {
        }

        public override void SetPriceDataForEMonitor(decimal price, decimal priceA, decimal priceB, decimal priceC, decimal co2)
        {
        }

        /// <summary>
        /// If the group's energy table has no entry for the month, no child is charged, but
        /// OnUpdate is still raised.
        /// </summary>
        public override void DivideCharge(DateTime time, decimal charge)
        {
            string where = GetWherePhrase();

            if ((where == null) || (where.Length == 0))
                return;

            Hashtable energyMonthlyData = this.GetEnergyMonthlyData(time, time);

            using (EMDBConnection conn = EMWriteConnection.GetConnection())
            {
                if (energyMonthlyData[time] != null)
                {
                    foreach (EMNode child in this._children)
                        child.DivideCharge(conn, time, (decimal)energyMonthlyData[time], charge);
                }
            }

            OnUpdate(new NodeEventArgs(this.Parent, null));
        }

        public override void DivideCharge(IDbConnection conn, DateTime time, decimal energy, decimal charge)
        {
            Hashtable energyMonthlyData = this.GetEnergyMonthlyData(time, time);

            try
            {
                // Takes this group's share of the parent's charge, rounded with Math.Round's
                // default to-even rounding. For example, a charge of 1000 with group energy 30 out
                // of 120 gives 250.
                charge = Math.Round(charge * (decimal)energyMonthlyData[time] / energy);

                foreach (EMNode child in this._children)
                    child.DivideCharge(conn, time, (decimal)energyMonthlyData[time], charge);

                OnUpdate(new NodeEventArgs(this.Parent, null, false));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// グループのまとめたいデータラインの休日データを返すメソッドです。
        /// </summary>
        /// <param name="from">期間の始まり</param>
        /// <param name="to">期間の終り</param>
        /// <returns>指定された期間の休日データ(月)のハッシュテーブル</returns>
        public override Hashtable GetHolidayData(DateTime from, DateTime to)
        {
            // Adds one default HolidayConfig per month, starting at from and stepping one month
            // while before to, so to is excluded. If from is not before to, the table is empty.
            Hashtable retHashtable = new Hashtable();
            for (DateTime its = from; its < to; its = its.AddMonths(1))
            {
                HolidayConfig config = new HolidayConfig();
                config.YearMonth = its;
                retHashtable[its] = config;
            }
            return retHashtable;
        }

        [XmlIgnore()] 
        public override Hashtable HourlyTargetData
        {
            // Builds a new single-entry table on every read and never returns the value passed to
            // the setter.
            get
            {
                Hashtable ret = new Hashtable ();
                ret["デマンド警報\n出力報告"] = false;

                return(ret);
            }

            set
            {
                base.HourlyTargetData = value;
            }
        }
    }
}
