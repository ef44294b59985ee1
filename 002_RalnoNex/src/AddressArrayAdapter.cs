/*
 * List adapter with one row per short address, from 0 up to a clamped maximum. Each row shows the
 * address and a manufacturer name that starts as the localized "none" text. Update, Reset and
 * ResetAll change those labels in place or rebuild the default list. Most mutators call
 * NotifyDataSetChanged so an attached list view redraws.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using SharpAndroidLogic;
using System.Collections.Generic;

namespace RalnoNex
{
    public class AddressArrayAdapter : BaseAdapter<ShortAddressInfo>
    {
        readonly byte _maxAddressIndex;

        // Attributes
        public List<ShortAddressInfo> AddressInfo;
        public Context Context;

        public AddressArrayAdapter(Context context, byte maxAddressIndex)
        {
            if (maxAddressIndex < 0)
            {
                maxAddressIndex = 0;
            }
            else if (maxAddressIndex > 63)
            {
                // Values above 63 are cut to 63, so the default list never holds more than 64
                // rows; a request of 200 gives addresses 0 to 63.
                maxAddressIndex = 63;
            }

            _maxAddressIndex = maxAddressIndex;

            var addressInfo = new List<ShortAddressInfo>();

            // With the maximum at most 63, the byte counter stops at 64 and cannot wrap around.
            for (byte shortAddress = 0; shortAddress <= _maxAddressIndex; shortAddress++)
                addressInfo.Add(new ShortAddressInfo(shortAddress, context.GetText(Resource.String.enumNone)));

            AddressInfo = addressInfo;
            Context = context;
        }

        public override int Count
        {
            get { return AddressInfo.Count; }
        }

        public override ShortAddressInfo this[int position]
        {
            get { return AddressInfo[position]; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Inflate the view using our custom layout for each row
            View view = convertView ?? LayoutInflater.From(Context).Inflate(Resource.Layout.address_info_row, null, false);

            // Short address
            TextView txtShortAddress = view.FindViewById<TextView>(Resource.Id.txtShortAddress);
            txtShortAddress.Text = AddressInfo[position].ShortAddress.ToString();

            // Manufacturer
            TextView txtManufacturer = view.FindViewById<TextView>(Resource.Id.txtManufacturer);
            txtManufacturer.Text = AddressInfo[position].DeviceManufacturer;

            // Return the completed row
            return view;
        }

        // Add simple
        public void Add(ShortAddressInfo shortAddressinfo)
        {
            AddressInfo.Add(shortAddressinfo);
            NotifyDataSetChanged();
        }

        // Insert simple
        public void Insert(int index, ShortAddressInfo shortAddressinfo)
        {
            AddressInfo.Insert(index, shortAddressinfo);
            NotifyDataSetChanged();
        }

        // Update an address information
        public void Update(int position, byte data)
        {
            // The manufacturer name comes from CommonTables.ManufacturerIdentificationCodes,
            // indexed by the raw byte.
            AddressInfo[position].DeviceManufacturer = CommonTables.ManufacturerIdentificationCodes[data];
			NotifyDataSetChanged();
		}

        // Reset the manufacturer of an address
        public void Reset(int position)
        {
            // Unlike Update, this does not call NotifyDataSetChanged, so a visible row keeps its
            // old text until the list is refreshed by another call.
            AddressInfo[position].DeviceManufacturer = Context.GetText(Resource.String.enumNone);
        }

        // Reset all the manufacturer of an address
        public void ResetAll()
        {
            var addressInfo = new List<ShortAddressInfo>();

            for (byte shortAddress = 0; shortAddress <= _maxAddressIndex; shortAddress++)
                addressInfo.Add(new ShortAddressInfo(shortAddress, Context.GetText(Resource.String.enumNone)));

            // A new list replaces the old one: rows added with Add or Insert are dropped, and the
            // count returns to maximum plus one.
            AddressInfo = addressInfo;
            NotifyDataSetChanged();
        }

        // Clear adress info
        public void Clear()
        {
            // Leaves zero rows; ResetAll is the way back to the default addresses.
            AddressInfo = new List<ShortAddressInfo>();
            NotifyDataSetChanged();
        }
    }
}
