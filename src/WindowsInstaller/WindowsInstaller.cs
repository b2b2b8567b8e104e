namespace WindowsInstaller
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Layout must match the native FILETIME: the low 32 bits first, then the high 32 bits, of a
    /// 64-bit count of 100-nanosecond intervals since 1601.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct FILETIME
    {
        public uint LowDateTime;
        public uint HighDateTime;
    }

    internal enum MsiAdvertismentOptions : uint
    {
        None = 0,
        Instance = 1,
    }

    internal enum MsiAssemblyInfo : uint
    {
        NetAssembly = 0,
        Win32Assembly = 1,
    }

    /// <summary>
    /// Columns.
    /// </summary>
    internal enum MsiColInfoType
    {
        /// <summary>
        /// Query datebase columns name.
        /// </summary>
        Names = 0,

        /// <summary>
        /// Query datebase columns type.
        /// </summary>
        Types = 1,
    }

    /// <summary>
    /// Conditions for InstallState property.
    /// </summary>
    internal enum MsiCondition
    {
        /// <summary>
        /// The numeric values must stay as they are, because they are compared with native
        /// condition results.
        /// </summary>
        False = 0,
        True = 1,
        None = 2,
        Error = 3,
    }

    /// <summary>
    /// Control attributes..
    /// </summary>
    [Flags]
    internal enum MsiControlAttribute
    {
        Visible = 0x00000001,
        Enabled = 0x00000002,
        Sunken = 0x00000004,
        /// <summary>
        /// The Control.Text field will be treated as an indirect reference to a Binary file.
        /// </summary>
        Indirect = 0x00000008,
        /// <summary>
        /// The Control.Text field will be treated as an integer in a string format.
        /// </summary>
        Integer = 0x00000010,
        RTLRO = 0x00000020,
        RightAligned = 0x00000040,
        LeftScroll = 0x00000080,
        /// <summary>
        /// A combined mask, 0xE0, covering all three right-to-left bits.
        /// </summary>
        BiDi = RTLRO | RightAligned | LeftScroll,

        /// <summary>
        /// Many values below share bits with others; their meaning depends on the control type. For
        /// example, MultiLine and Progress95 are both 0x10000, and FixedSize and UsersLanguage are
        /// both 0x100000. Decode a flag only together with its control type.
        /// </summary>
        FixedSize = 0x00100000,
        IconSize16 = 0x00200000,
        IconSize32 = 0x00400000,
        /// <summary>
        /// This is not a separate bit but both size bits together: 0x200000 | 0x400000.
        /// </summary>
        IconSize48 = 0x00600000,
        
        // Control-Specific Style Bits
        // Common Bits
        Transparent = 0x00010000,
        /// <summary>
        /// The Control.Text field will NOT be treated as a property in this control.
        /// </summary>
        NoPrefix = 0x00020000,
        NoWrap = 0x00040000,
        FormatSize = 0x00080000,
        UsersLanguage = 0x00100000,

        // Text Control
        MultiLine = 0x00010000,
        PasswordInput = 0x00200000,

        // Progress Control
        Progress95 = 0x00010000,

        // Volume CostingComboBox
        RemovableVolume = 0x00010000,
        FixedVolume = 0x00020000,
        RemoteVolume = 0x00040000,
        CDRomVolume = 0x00080000,
        RAMDiskVolume = 0x00100000,
        FloppyVolume = 0x00200000,
        ShowRollbackCost = 0x00400000,

        // ComboBox Control
        ComboList = 0x00020000,
        Sorted = 0x00010000,

        // Image Control
        ImageHandle = 0x00010000,

        // PushButton Control
        Bitmap = 0x00040000,
        Icon = 0x00080000,
        PushLike = 0x00020000,
        HasBorder = 0x01000000
    }

    /// <summary>
    /// Represents indicators in a costing tree that can change
    /// whether a cost accumulates recursively from a child or parent.
    /// </summary>
    internal enum MsiCostTree
    {
        SelfOnly = 0,
        Children = 1,
        Parents = 2,
        Reserved = 3,
    }

    internal enum MsiCustomActionType
    {
        /// <summary>
        /// Target = entry point name
        /// </summary>
        Dll = 0x00000001,

        /// <summary>
        /// Target = unquoted path to EXE file
        /// </summary>
        Exe = 0x00000002,

        /// <summary>
        /// Target = formatted text to display in row selected by Control.Property
        /// </summary>
        TextData = 0x00000003,

        /// <summary>
        /// Target = name of JScriptentry point to exec
        /// </summary>
        JScript = 0x00000005,

        /// <summary>
        /// Target = name of VBScriptentry point to exec
        /// </summary>
        VBScript = 0x00000006,

        /// <summary>
        /// Target = formatted executable path relative ot Installation root directory
        /// </summary>
        Install = 0x00000007,

        /// <summary>
        /// Zero source bits mean the source is binary data, so this value cannot be tested with a
        /// bitwise AND.
        /// </summary>
        BinaryData = 0,

        /// <summary>
        /// Source = File.File, file part of installation
        /// </summary>
        SourceFile = 0x00000010,

        /// <summary>
        /// Source = Directory.Directory
        /// </summary>
        Directory = 0x00000020,

        /// <summary>
        /// Source = Property.Property, Target = formatted path ultimately based on Directory.Directory
        /// </summary>
        Property = 0x00000030,

        /// <summary>
        /// Ignore action return status, continue running
        /// </summary>
        Continue = 0x00000040,

        /// <summary>
        /// Run asynchronously
        /// </summary>
        Async = 0x00000080,

        /// <summary>
        /// Skip if UI sequence already run
        /// </summary>
        FirstSequence = 0x00000100,

        /// <summary>
        /// Skip if UI sequence already run
        /// </summary>
        OncePerProcess = 0x00000200,

        /// <summary>
        /// Both scheduling bits together: 0x100 | 0x200.
        /// </summary>
        ClientRepeat = 0x00000300,

        InScript = 0x00000400,

        /// <summary>
        /// These reuse the FirstSequence and OncePerProcess bits. They only mean rollback or commit
        /// when combined with InScript (0x400).
        /// </summary>
        Rollback = 0x00000100,

        Commit = 0x00000200,

        /// <summary>
        /// Scripted action runs in the system context
        /// </summary>
        NoImpersonate = 0x00000800,

        /// <summary>
        /// Scripted action will run if OS understands terminal services
        /// </summary>
        TSAware = 0x00004000,

        /// <summary>
        /// Script will be run a 64-bit process
        /// </summary>
        Type64BitScript = 0x00001000,
        /// <summary>
        /// Hide the Target from the progress bar
        /// </summary>
        HideTarget = 0x00002000,
    }

    internal enum MsiDbPersistMode : int
    {
        ReadOnly = 0,
        Transact = 1,
        Direct = 2,
        Create = 3,
        CreateDirect = 4,
        PatchFile = 16
    }

    /// <summary>
    /// MSI database state.
    /// </summary>
    internal enum MsiDbState
    {
        /// <summary>
        /// Error is the only negative value, so a check for a negative state detects failure.
        /// </summary>
        Error = -1,
        /// <summary>
        /// Database is open read-only.
        /// </summary>
        Read = 0,
        /// <summary>
        /// Database is read/write.
        /// </summary>
        Write = 1,
    }

    /// <summary>
    /// Dialog styles.
    /// </summary>
    [Flags]
    internal enum MsiDialogStyle
    {
        /// <summary>
        /// The dialog box is visible.
        /// </summary>
        Visible = 0x00000001,
        /// <summary>
        /// The dialog box is modal. The user must end the current application session before using the window.
        /// </summary>
        Modal = 0x00000002,
        /// <summary>
        /// The dialog box has a minimize button.
        /// </summary>
        Minimize = 0x00000004,
        /// <summary>
        /// The dialog box is a system-modal error message box.
        /// </summary>
        SysModal = 0x00000008,
        /// <summary>
        ///  A multiple-document interface (MDI) child window.
        /// </summary>
        KeepModeless = 0x00000010,
        /// <summary>
        /// The dialog box has an associated Cost group being computed.
        /// </summary>
        TrackDiskSpace = 0x00000020,
        /// <summary>
        /// Use custom color palette.
        /// </summary>
        UseCustomPalette = 0x00000040,
        RTLRO = 0x00000080,
        RightAligned = 0x00000100,
        LeftScroll = 0x00000200,
        /// <summary>
        /// A combined mask, 0x380, of the three right-to-left bits. Error (0x10000) lies outside
        /// it.
        /// </summary>
        BiDi = LeftScroll | RightAligned | RTLRO,
        Error = 0x00010000,
    }
}
