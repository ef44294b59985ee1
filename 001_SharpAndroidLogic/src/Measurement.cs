using System.Collections.Generic;

namespace SharpAndroidLogic
{
	/// <summary>
	/// Represent a generic measurement having value and units
	/// </summary>
	public class Measurement
	{
		public float ?Value;
		public string Units;
		public byte ?UnitsCode;
		public Measurement() { }
		/// <summary>
		/// Default contructor if different convertions are needed in the future
		/// </summary>
		/// <param name="value"></param>
		/// <param name="unitsCode"></param>
		public Measurement(float value, byte unitsCode, string units = "")
		{
			Value = value;
			UnitsCode = unitsCode;
			Units = units;
		}
		
		/// <summary>
		/// The units code defaults to 0 here, which is also a real code value, so UnitsCode alone
		/// cannot show that none was given.
		/// </summary>
		public Measurement(float value, string units, byte unitsCode = 0)
		{
			Value = value;
			Units = units;
			UnitsCode = unitsCode;
		}
		/// <summary>
		/// Constructor that allos passing the dictionary with the conversions
		/// </summary>
		/// <param name="value"></param>
		/// <param name="unitsCode"></param>
		/// <param name="unitsCodeDic"></param>
		public Measurement(float value, byte unitsCode, Dictionary<byte, string> unitsCodeDic)
		{
			Value = value;
			// An unknown units code gives "?" instead of throwing, unlike the direct table lookups
			// in CommandInterpreter.
			Units = unitsCodeDic.ContainsKey(unitsCode) ? unitsCodeDic[unitsCode] : "?";
			UnitsCode = unitsCode;
		}
	}
}
