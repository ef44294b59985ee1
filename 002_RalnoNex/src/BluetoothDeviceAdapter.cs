/*
 * Backs an Android list view with Bluetooth devices, showing each device's name and address in a
 * row that is reused when the list view passes one in. The list is held by reference: Add appends
 * to the caller's list, while Clear swaps in a new empty list and leaves the caller's list as it
 * was.
 */
using Android.Bluetooth;
using Android.Content;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;

namespace RalnoNex
{
    public class BluetoothDeviceAdapter : BaseAdapter<BluetoothDevice>
    {
        public List<BluetoothDevice> Devices;
        public Context Context;

        public BluetoothDeviceAdapter(Context context, List<BluetoothDevice> devices)
        {
            Devices = devices;
            Context = context;
        }

        public override int Count => Devices.Count;

        public override BluetoothDevice this[int position] => Devices[position];

        /// <summary>
        /// Each row's id is simply its position in the list.
        /// </summary>
        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(Context).Inflate(Resource.Layout.row_bluetooth_device, null, false);
            view.FindViewById<TextView>(Resource.Id.txtTitle).Text = Devices[position].Name;
            view.FindViewById<TextView>(Resource.Id.txtDescription).Text = Devices[position].Address; 
            return view;
        }

        public void Add(BluetoothDevice device) => Devices.Add(device);
        public void Clear() => Devices = new List<BluetoothDevice>();
    }
}
