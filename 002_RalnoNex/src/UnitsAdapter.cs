/*
 * Spinner adapter that lists engineering unit codes and shows their names. A constructor either
 * picks a code-to-name table from CommonTables by a classification byte or takes a table directly.
 * It copies that table's keys into UnitsCodes, whose order sets the spinner positions. GetView
 * looks up each position's name in the same table, and GetPosition maps a code back to its
 * position for preselection.
 */
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.Views;
using Android.Widget;

using SharpAndroidLogic;

namespace RalnoNex
{
    /// <summary>
    /// Items are the raw unit code bytes; the names are only used when a row is drawn.
    /// </summary>
    class UnitsAdapter : BaseAdapter<byte>
    {
        /// <summary>
        /// UnitsCodes must hold only keys of CodesDictionary, because GetView indexes the
        /// dictionary with codes from this list; both are public and must be changed together.
        /// </summary>
        public List<byte> UnitsCodes;
        public Context Context;
        public Dictionary<byte, string> CodesDictionary;
        

        public UnitsAdapter(Context context, byte pvClassification) //when used for selecting units for PVs
        {
            Context = context;
            List<byte> unitsCodesList = new List<byte>();

            // Each known classification selects its own table; any other value, including an
            // unexpected byte, falls back to the general EngineeringUnitsCodes table.
            switch (pvClassification)
            {
                case 0x40: // temperature classification
                    CodesDictionary = CommonTables.EngineeringUnitsCodesTemperature;
                    
                    break;
                case ExpandedDeviceType.Pressure: // pressure classification
                    CodesDictionary = CommonTables.EngineeringUnitsCodesPressure;
                    
                    break;
                case 0x42: //volumetric flow classification
                    CodesDictionary = CommonTables.EngineeringUnitsCodesVolumetricFlow;
                    
                    break;
                case 0x48: //mass flow classification
                    CodesDictionary = CommonTables.EngineeringUnitsCodesMassFlow;
                    
                    break;
                case ExpandedDeviceType.KFDAPressureSensor: //RP Gen1 classification
                    CodesDictionary = CommonTables.EngineeringUnitsCodesRPGen1;
                    
                    break;
                case 0xF0: //Celsius classification
                    CodesDictionary = CommonTables.EngineeringUnitsCodesCelsius;
                    
                    break;
                case 0xF1: //Ohms classification
                    CodesDictionary = CommonTables.EngineeringUnitsCodesOhms;
                    
                    break;
                case 0xF2: //Milivolts classification
                    CodesDictionary = CommonTables.EngineeringUnitsCodesMilivolts;
                    
                    break;
                case ExpandedDeviceType.KFDAMultiSensor: //MST classification
                    CodesDictionary = CommonTables.EngineeringUnitsCodesMST;
                    
                    break;
                default:
                    CodesDictionary = CommonTables.EngineeringUnitsCodes;  //when used for any other usage
                    break;
            }

            // Keys are copied in the dictionary's enumeration order, which becomes the order shown
            // in the spinner.
            foreach (var key in CodesDictionary.Keys.ToArray())
            {
                unitsCodesList.Add(key);
            }
            UnitsCodes = unitsCodesList;
        }

        /// <summary>
        /// Uses the given table as is; every later lookup goes through it, so it should not lose
        /// keys after construction.
        /// </summary>
        public UnitsAdapter(Context context, Dictionary<byte, string> codesDictionary) //for generic purposes
        {
            Context = context;
            List<byte> unitsCodesList = new List<byte>();

            CodesDictionary = codesDictionary;

            foreach (var key in CodesDictionary.Keys.ToArray())
            {
                unitsCodesList.Add(key);
            }
            UnitsCodes = unitsCodesList;
        }

        public override int Count
        {
            get {
                return UnitsCodes.Count;
            }
        }

        public override byte this[int position]
        {
            get
            {
                return UnitsCodes[position];
            }
        }
        /// <summary>
        /// Returns -1 when the code is not in the list, for example a code from another
        /// classification's table.
        /// </summary>
        public int GetPosition(byte unitCode)
        {
            return UnitsCodes.IndexOf(unitCode);
        }
        /// <summary>
        /// The position doubles as the id, so ids are not stable if UnitsCodes is changed.
        /// </summary>
        public override long GetItemId (int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Reuses a recycled row when the spinner supplies one and inflates a new row only when
            // convertView is null.
            var view = convertView ?? LayoutInflater.From(Context).Inflate(Resource.Layout.units_spinner_item, null, false);

            TextView unitName = (TextView)view.FindViewById(Resource.Id.UnitName);
            // Throws KeyNotFoundException if the list holds a code that the dictionary lacks,
            // which can only happen after the public fields are changed.
            unitName.Text = CodesDictionary[UnitsCodes[position]];

            return view;
        }
    }
}
