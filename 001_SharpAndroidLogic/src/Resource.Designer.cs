#pragma warning disable 1591

namespace SharpAndroidLogic {
	
	
	/// <summary>
	/// Fast access to Android application resources
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.0.93")]
	public partial class Resource {
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public Resource() {
		}
		
		public partial class Attribute {
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public partial class String {
			
			// aapt resource value: 0x7f0f0001
			public static int access_restricted = 2130771969;
			
			// aapt resource value: 0x7f0f0002
			public static int alarm_high = 2130771970;
			
			// aapt resource value: 0x7f0f0003
			public static int alarm_last = 2130771971;
			
			// aapt resource value: 0x7f0f0004
			public static int alarm_low = 2130771972;
			
			// aapt resource value: 0x7f0f0005
			public static int analytic = 2130771973;
			
			// aapt resource value: 0x7f0f0006
			public static int angle = 2130771974;
			
			// aapt resource value: 0x7f0f0000
			public static int ApplicationName = 2130771968;
			
			// aapt resource value: 0x7f0f0007
			public static int applied_high = 2130771975;
			
			// aapt resource value: 0x7f0f0008
			public static int applied_low = 2130771976;
			
			// aapt resource value: 0x7f0f0009
			public static int area = 2130771977;
			
			// aapt resource value: 0x7f0f000a
			public static int board_temperature = 2130771978;
			
			// aapt resource value: 0x7f0f000b
			public static int busy = 2130771979;
			
			// aapt resource value: 0x7f0f000c
			public static int cannot_lock = 2130771980;
			
			// aapt resource value: 0x7f0f000d
			public static int capacitance = 2130771981;
			
			// aapt resource value: 0x7f0f000e
			public static int cell_temperature = 2130771982;
			
			// aapt resource value: 0x7f0f000f
			public static int checksum_error = 2130771983;
			
			// aapt resource value: 0x7f0f0010
			public static int command_cancelled = 2130771984;
			
			// aapt resource value: 0x7f0f0011
			public static int command_not_implemented = 2130771985;
			
			// aapt resource value: 0x7f0f0012
			public static int command_not_supported = 2130771986;
			
			// aapt resource value: 0x7f0f0013
			public static int computation_error = 2130771987;
			
			// aapt resource value: 0x7f0f0014
			public static int concentration = 2130771988;
			
			// aapt resource value: 0x7f0f0015
			public static int conductance = 2130771989;
			
			// aapt resource value: 0x7f0f0016
			public static int current = 2130771990;
			
			// aapt resource value: 0x7f0f0017
			public static int delayed_conflicted = 2130771991;
			
			// aapt resource value: 0x7f0f0018
			public static int delayed_dead = 2130771992;
			
			// aapt resource value: 0x7f0f0019
			public static int delayed_init = 2130771993;
			
			// aapt resource value: 0x7f0f001a
			public static int delayed_running = 2130771994;
			
			// aapt resource value: 0x7f0f001b
			public static int density = 2130771995;
			
			// aapt resource value: 0x7f0f001c
			public static int device_error = 2130771996;
			
			// aapt resource value: 0x7f0f001d
			public static int discrete = 2130771997;
			
			// aapt resource value: 0x7f0f001e
			public static int emf = 2130771998;
			
			// aapt resource value: 0x7f0f001f
			public static int energy = 2130771999;
			
			// aapt resource value: 0x7f0f0020
			public static int error = 2130772000;
			
			// aapt resource value: 0x7f0f0021
			public static int flow = 2130772001;
			
			// aapt resource value: 0x7f0f0022
			public static int force = 2130772002;
			
			// aapt resource value: 0x7f0f0023
			public static int frequency = 2130772003;
			
			// aapt resource value: 0x7f0f0024
			public static int generic_error = 2130772004;
			
			// aapt resource value: 0x7f0f0026
			public static int inf_high = 2130772006;
			
			// aapt resource value: 0x7f0f0027
			public static int inf_low = 2130772007;
			
			// aapt resource value: 0x7f0f0028
			public static int insuficient_bytes = 2130772008;
			
			// aapt resource value: 0x7f0f0029
			public static int invalid_analog_channel = 2130772009;
			
			// aapt resource value: 0x7f0f002a
			public static int invalid_date = 2130772010;
			
			// aapt resource value: 0x7f0f002b
			public static int invalid_ext_command = 2130772011;
			
			// aapt resource value: 0x7f0f002c
			public static int invalid_lock_code = 2130772012;
			
			// aapt resource value: 0x7f0f002d
			public static int invalid_mode = 2130772013;
			
			// aapt resource value: 0x7f0f002e
			public static int invalid_range_units = 2130772014;
			
			// aapt resource value: 0x7f0f002f
			public static int invalid_selection = 2130772015;
			
			// aapt resource value: 0x7f0f0030
			public static int invalid_span = 2130772016;
			
			// aapt resource value: 0x7f0f0031
			public static int invalid_transfer_function = 2130772017;
			
			// aapt resource value: 0x7f0f0032
			public static int invalid_units = 2130772018;
			
			// aapt resource value: 0x7f0f0033
			public static int invalid_variable_code = 2130772019;
			
			// aapt resource value: 0x7f0f0025
			public static int in_protect_mode = 2130772005;
			
			// aapt resource value: 0x7f0f0034
			public static int io_exception = 2130772020;
			
			// aapt resource value: 0x7f0f0035
			public static int length = 2130772021;
			
			// aapt resource value: 0x7f0f0036
			public static int locked_per = 2130772022;
			
			// aapt resource value: 0x7f0f0037
			public static int locked_tem = 2130772023;
			
			// aapt resource value: 0x7f0f0038
			public static int mass = 2130772024;
			
			// aapt resource value: 0x7f0f0039
			public static int mass_flow = 2130772025;
			
			// aapt resource value: 0x7f0f003a
			public static int modif_allow = 2130772026;
			
			// aapt resource value: 0x7f0f003b
			public static int modif_block = 2130772027;
			
			// aapt resource value: 0x7f0f003c
			public static int multidrop = 2130772028;
			
			// aapt resource value: 0x7f0f003e
			public static int none = 2130772030;
			
			// aapt resource value: 0x7f0f003f
			public static int not_available = 2130772031;
			
			// aapt resource value: 0x7f0f003d
			public static int no_response = 2130772029;
			
			// aapt resource value: 0x7f0f0040
			public static int off = 2130772032;
			
			// aapt resource value: 0x7f0f0041
			public static int on = 2130772033;
			
			// aapt resource value: 0x7f0f0042
			public static int percentage = 2130772034;
			
			// aapt resource value: 0x7f0f0043
			public static int pid = 2130772035;
			
			// aapt resource value: 0x7f0f0044
			public static int power = 2130772036;
			
			// aapt resource value: 0x7f0f0045
			public static int pressure = 2130772037;
			
			// aapt resource value: 0x7f0f0046
			public static int primary_master = 2130772038;
			
			// aapt resource value: 0x7f0f0047
			public static int pv = 2130772039;
			
			// aapt resource value: 0x7f0f0048
			public static int pv_percentage = 2130772040;
			
			// aapt resource value: 0x7f0f0049
			public static int pv_percentage_user_unit = 2130772041;
			
			// aapt resource value: 0x7f0f004a
			public static int range_error = 2130772042;
			
			// aapt resource value: 0x7f0f004b
			public static int range_out_limits = 2130772043;
			
			// aapt resource value: 0x7f0f004c
			public static int resistance = 2130772044;
			
			// aapt resource value: 0x7f0f004d
			public static int rounded_near = 2130772045;
			
			// aapt resource value: 0x7f0f004e
			public static int secondary_master = 2130772046;
			
			// aapt resource value: 0x7f0f004f
			public static int slot_invalid = 2130772047;
			
			// aapt resource value: 0x7f0f0050
			public static int span_too_small = 2130772048;
			
			// aapt resource value: 0x7f0f0051
			public static int special = 2130772049;
			
			// aapt resource value: 0x7f0f0052
			public static int speed = 2130772050;
			
			// aapt resource value: 0x7f0f0053
			public static int sqrt = 2130772051;
			
			// aapt resource value: 0x7f0f0054
			public static int sqrt_cube = 2130772052;
			
			// aapt resource value: 0x7f0f0055
			public static int sqrt_fifth = 2130772053;
			
			// aapt resource value: 0x7f0f0056
			public static int sqrt_table = 2130772054;
			
			// aapt resource value: 0x7f0f0057
			public static int square = 2130772055;
			
			// aapt resource value: 0x7f0f0058
			public static int status_error = 2130772056;
			
			// aapt resource value: 0x7f0f0059
			public static int sup_high = 2130772057;
			
			// aapt resource value: 0x7f0f005a
			public static int sup_low = 2130772058;
			
			// aapt resource value: 0x7f0f005b
			public static int table = 2130772059;
			
			// aapt resource value: 0x7f0f005c
			public static int table_sqrt = 2130772060;
			
			// aapt resource value: 0x7f0f005d
			public static int temperature = 2130772061;
			
			// aapt resource value: 0x7f0f005e
			public static int time = 2130772062;
			
			// aapt resource value: 0x7f0f005f
			public static int totalization = 2130772063;
			
			// aapt resource value: 0x7f0f0061
			public static int totalization_without_reset = 2130772065;
			
			// aapt resource value: 0x7f0f0060
			public static int totalization_with_reset = 2130772064;
			
			// aapt resource value: 0x7f0f0062
			public static int trim_error = 2130772066;
			
			// aapt resource value: 0x7f0f0063
			public static int trim_lowPoint = 2130772067;
			
			// aapt resource value: 0x7f0f0064
			public static int trim_upperPoint = 2130772068;
			
			// aapt resource value: 0x7f0f0065
			public static int turn_totalization_off = 2130772069;
			
			// aapt resource value: 0x7f0f0066
			public static int type_B = 2130772070;
			
			// aapt resource value: 0x7f0f0067
			public static int type_C = 2130772071;
			
			// aapt resource value: 0x7f0f0068
			public static int type_D = 2130772072;
			
			// aapt resource value: 0x7f0f0069
			public static int type_E = 2130772073;
			
			// aapt resource value: 0x7f0f006a
			public static int type_J = 2130772074;
			
			// aapt resource value: 0x7f0f006b
			public static int type_K = 2130772075;
			
			// aapt resource value: 0x7f0f006c
			public static int type_N = 2130772076;
			
			// aapt resource value: 0x7f0f006d
			public static int type_R = 2130772077;
			
			// aapt resource value: 0x7f0f006e
			public static int type_S = 2130772078;
			
			// aapt resource value: 0x7f0f006f
			public static int type_T = 2130772079;
			
			// aapt resource value: 0x7f0f0070
			public static int undefined = 2130772080;
			
			// aapt resource value: 0x7f0f0071
			public static int unknown = 2130772081;
			
			// aapt resource value: 0x7f0f0072
			public static int unlocked = 2130772082;
			
			// aapt resource value: 0x7f0f0073
			public static int update_fail = 2130772083;
			
			// aapt resource value: 0x7f0f0074
			public static int value_high = 2130772084;
			
			// aapt resource value: 0x7f0f0075
			public static int value_low = 2130772085;
			
			// aapt resource value: 0x7f0f0076
			public static int valve = 2130772086;
			
			// aapt resource value: 0x7f0f0077
			public static int valve_actuator = 2130772087;
			
			// aapt resource value: 0x7f0f0078
			public static int variable_unaccessible = 2130772088;
			
			// aapt resource value: 0x7f0f0079
			public static int variable_unavailable = 2130772089;
			
			// aapt resource value: 0x7f0f007a
			public static int viscosity = 2130772090;
			
			// aapt resource value: 0x7f0f007b
			public static int viscosity_angular = 2130772091;
			
			// aapt resource value: 0x7f0f0080
			public static int voltage = 2130772094;
			
			// aapt resource value: 0x7f0f0081
			public static int volume = 2130772095;
			
			// aapt resource value: 0x7f0f007c
			public static int vol_per_mass = 2130772092;
			
			// aapt resource value: 0x7f0f007d
			public static int vol_per_vol = 2130772093;
			
			// aapt resource value: 0x7f0f0082
			public static int warning = 2130772096;
			
			// aapt resource value: 0x7f0f0083
			public static int wires_2 = 2130772097;
			
			// aapt resource value: 0x7f0f0084
			public static int wires_3 = 2130772098;
			
			// aapt resource value: 0x7f0f0085
			public static int wires_4 = 2130772099;
			
			// aapt resource value: 0x7f0f0086
			public static int wrong_current_mode = 2130772100;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
	}
}
#pragma warning restore 1591
