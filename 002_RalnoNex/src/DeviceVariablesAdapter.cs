/*
 * List adapter over byte codes for device variables, with two labelling modes. In generic mode
 * each code is shown as ItemName plus its number; in dictionary mode each code shows its
 * dictionary text. The generic field picks the mode and is set to false only by the dictionary
 * constructor, once it has a non-null dictionary.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace RalnoNex
{
    public class DeviceVariablesAdapter : BaseAdapter<byte>
    {
        public List<byte> Codes;
        public Context Context;
        private readonly bool generic = true;
        public String ItemName;
        private readonly Dictionary<byte, string> codesDictionary;

        // Constructors
        public DeviceVariablesAdapter(Context context)
            : this(context, (byte) 0x00, (byte) 0xFF, context.GetString(Resource.String.deviceVariableLabel))
        { }

        public DeviceVariablesAdapter(Context context, byte codeInit, byte codeFinal)
            : this(context, codeInit, codeFinal, context.GetString(Resource.String.deviceVariableLabel))
        { }

        public DeviceVariablesAdapter(
            Context context, byte codeInit, byte codeFinal, string itemName)
        {
            Codes = new List<byte>();

            // Fill the codes range
            for (int i = codeInit; i <= codeFinal; i++)
            {
                // The counter is an int, so the default range 0x00 to 0xFF ends after 256 codes; a
                // byte counter would wrap from 255 to 0 and never exit. If codeInit is greater
                // than codeFinal, the list stays empty.
                Codes.Add((byte)i);
            }

            Context = context;
            ItemName = itemName;
        }

        public DeviceVariablesAdapter(Context context, Dictionary<byte, string> codesDictionary)
        {
            Codes = new List<byte>();

            if (codesDictionary == null)
            {
                // A null dictionary leaves an empty list with generic still true and Context,
                // ItemName and the dictionary unset. Count is 0, so no row is ever drawn.
                return;
            }
            foreach (KeyValuePair<byte, string> item in codesDictionary)
            { Codes.Add(item.Key); }
            generic = false;
            Context = context;
            this.codesDictionary = codesDictionary;
        }

        public override int Count
        {
            get { return Codes.Count; }
        }

        public override byte this[int position]
        {
            get { return Codes[position]; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Inflate the view using our custom layout for each row
            View view = convertView ?? LayoutInflater.From(Context).Inflate(Resource.Layout.country_row, null, false);

            // Device variable name label
            TextView txtName = view.FindViewById<TextView>(Resource.Id.countryNameLabel);
            if (generic)
            {
                if (ItemName != "")
                {
                    // With ItemName "Var" and code 5, the row reads "Var 5"; an empty ItemName
                    // shows just "5".
                    txtName.Text = ItemName + ' ' + Codes[position].ToString();
                }
                else
                {
                    txtName.Text = Codes[position].ToString();
                }
            }
            else
            {
                txtName.Text = codesDictionary[Codes[position]];
            }
            // Return the completed row
            return view;
        }

        public string GetDeviceVariableName(int position)
        {
            // Positions past the end return "?" instead of throwing; a negative position still
            // throws from the List indexer.
            if (position >= Codes.Count)
            {
                return "?";
            }
            if (generic)
            {
                return ItemName + ' ' + Codes[position].ToString();
            }
            else
            {
                return codesDictionary[Codes[position]];
            }
        }

        public void Add(byte code)
        {
            // Neither Add nor Clear calls NotifyDataSetChanged, so an attached view updates only
            // when refreshed elsewhere.
            Codes.Add(code);
        }

        public void Clear()
        {
            Codes = new List<byte>();
        }
    }
}
