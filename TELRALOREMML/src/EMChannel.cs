/*
 * Defines an exception that carries only a message, and a holder for a total energy value and
 * three A/B/C parts, each read and written through its own property.
 */
using System;
using Welvalio.EM;

namespace TELRALOR.EMML
{
	internal class TcpIpException : System.Exception
	{
		public TcpIpException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// All four values start at zero. Nothing here checks that Energy equals the sum of EnergyA,
	/// EnergyB and EnergyC.
	/// </summary>
	internal class EndDayEnergy
	{
		private decimal energy;
		private decimal energyA;
		private decimal energyB;
		private decimal energyC;

		public decimal Energy
		{
			get { return energy;  }
			set	{ energy = value; }
		}
		public decimal EnergyA
		{
			get { return energyA;  }
			set	{ energyA = value; }
		}
		public decimal EnergyB
		{
			get { return energyB;  }
			set	{ energyB = value; }
		}
		public decimal EnergyC
		{
			get { return energyC;  }
			set	{ energyC = value; }
		}

		public EndDayEnergy()
		{
		}
	}
}
