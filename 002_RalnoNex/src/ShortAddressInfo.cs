using SharpAndroidLogic;

namespace RalnoNex {
   
	// Custom data structure to hold device information for SetupHART Activity
	public class ShortAddressInfo {
		public byte ShortAddress { get; set; }
		public string DeviceManufacturer { get; set; }

		public ShortAddressInfo() 
			: this(0, "Sem informação") { }
		public ShortAddressInfo(byte address) 
			: this(address, "Sem informação") { }
		public ShortAddressInfo(byte address, string manufacturer) {
			ShortAddress      = address;
			DeviceManufacturer  = manufacturer;
		}
	}
}
