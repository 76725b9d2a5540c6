/*
 * Describes the raw byte layout of a board's settings block for marshalling. The layout runs MAC,
 * DHCP flag, IP, subnet and gateway, then two identical 16-byte serial-port blocks, then a
 * two-byte firmware version.
 */
namespace FC10Eth_Control_Application.Controller
{
    /// <summary>
    /// Sequential layout with Pack = 1 keeps the fields in declared order with no padding. The size
    /// is 6+1+4+4+4 = 19 header bytes, plus two port blocks of 16, plus 2 firmware bytes, for 53
    /// bytes in all.
    /// </summary>
    [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
    struct TypeBoardInfo
    {
        /// <summary>
        /// ByValArray with SizeConst marshals each array as an inline run of exactly that many
        /// bytes rather than as a pointer.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] MAC;

        /// <summary>
        /// A single byte here, where DeviceInfo uses a Boolean.
        /// </summary>
        public byte DHCP;

        [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] IP;

        [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Subnet;

        [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Gateway;

        /// <summary>
        /// The first port block holds 2+4+2 addressing bytes, six one-byte settings and 2 reserved
        /// bytes, 16 in all; the _2 fields repeat the same block.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] myport_1;

        [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] peerip_1;

        [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] peerport_1;

        public byte speed_1;

        public byte databit_1;

        public byte parity_1;

        public byte stopbit_1;

        public byte flow_1;

        public byte active_mode_1;

        [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] reserv_1;

        [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] myport_2;

        [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] peerip_2;

        [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] peerport_2;

        public byte speed_2;

        public byte databit_2;

        public byte parity_2;

        public byte stopbit_2;

        public byte flow_2;

        public byte active_mode_2;

        [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] reserv_2;

        [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] firmware_ver;
    }
}
