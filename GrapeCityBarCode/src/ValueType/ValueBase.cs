/*
 * Lets an option object report its changes to an owner. SetNotify records the owner and property
 * name; until then, NotifyChangeValue does nothing.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.BarCode.ValueType
{
	[Browsable(false),EditorBrowsable(EditorBrowsableState.Never)]
	public class ValueBase
	{
		public ValueBase()
		{
		}
		private INotify m_Notify = null;
		private string  m_PropName;
		internal void SetNotify(string propName,INotify notify)
		{
			this.m_Notify = notify;
			this.m_PropName = propName;
		}
		protected void NotifyChangeValue()
		{
			if(m_Notify != null)
				this.m_Notify.ChangeValue(m_PropName,this);
		}
	}
}
