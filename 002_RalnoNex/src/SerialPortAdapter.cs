/*
 * List adapter showing USB serial ports, one row per port with the device name, vendor ID and
 * product ID read from the port's driver.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Hoho.Android.UsbSerial.Driver;

namespace RalnoNex
{
    public class SerialPortAdapter : BaseAdapter<UsbSerialPort>
    {
        public List<UsbSerialPort> Ports;
        public Context Context;

        public SerialPortAdapter(Context context)
        {
            Ports = new List<UsbSerialPort>();
            Context = context;
        }

        public SerialPortAdapter(Context context, List<UsbSerialPort> ports)
        {
            // The caller's list is kept, not copied, so Add also changes that list, and outside
            // changes to it appear here.
            Ports = ports;
            Context = context;
        }

        public override int Count
        {
            get { return Ports.Count; }
        }

        public override UsbSerialPort this[int position]
        {
            get { return Ports[position]; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Inflate the view using our custom layout for each row
            View view = convertView ?? LayoutInflater.From(Context).Inflate(Resource.Layout.available_device_row, null, false);

            // Nome da porta
            TextView txtName = view.FindViewById<TextView>(Resource.Id.txtPortName);
            txtName.Text = Ports[position].Driver.Device.DeviceName;

            // ID do vendedor
            TextView txtVendorId = view.FindViewById<TextView>(Resource.Id.txtVendorId);
            // Vendor and product IDs are shown as decimal integers.
            txtVendorId.Text = Ports[position].Driver.Device.VendorId.ToString();

            // ID do produto
            TextView txtProductId = view.FindViewById<TextView>(Resource.Id.txtProductId);
            txtProductId.Text = Ports[position].Driver.Device.ProductId.ToString();

            // Return the completed row
            return view;
        }

        public void Add(UsbSerialPort port)
        {
            // Neither Add nor Clear calls NotifyDataSetChanged; the owner must refresh the view
            // after changing ports.
            Ports.Add(port);
        }

        public void Clear()
        {
            // A new empty list is assigned, so a list passed to the second constructor keeps its
            // ports.
            Ports = new List<UsbSerialPort>();
        }
    }
}
