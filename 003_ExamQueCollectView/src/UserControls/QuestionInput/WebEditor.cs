using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ExamQueCollect.View.UserControls.QuestionInput
{
    #region Enums

    public enum DisplayScrollBarOption
    {
        Yes,
        No,
        Auto
    }

    #endregion
}

namespace ExamQueCollect.View.UserControls.QuestionInput.Aldedor.COM
{
    /// <summary>
    /// Defines constants identifying various WebBrowser commands.
    /// </summary>
    enum CommandId
    {
        /// <summary>
        ///     Disables all registered normal and invisible at runtime controls in the document.
        /// </summary>
        IDM_NOACTIVATENORMALOLECONTROLS = 2332,

        /// <summary>
        ///     This command lets you disable all registered design-time controls (including the DHTML Edit Control in Microsoft Visual Studio )
        ///     in the document.
        /// </summary>
        IDM_NOACTIVATEDESIGNTIMECONTROLS = 2333,

        /// <summary>
        ///     Disables all registered Java applets in the document.
        /// </summary>
        IDM_NOACTIVATEJAVAAPPLETS = 2334,

        /// <summary>
        ///     Disables automatic URL detection on paste operations.
        /// </summary>
        IDM_NOFIXUPURLSONPASTE = 2335,
    }
}
namespace ExamQueCollect.View.UserControls.QuestionInput.Aldedor.COM
{
    /// <summary>
    /// Defines options for specifying behavior of the object for a command.
    /// </summary>
    enum CommandOption
    {
        /// <summary>
        /// Specifies the default command behavior.
        /// </summary>
        OLECMDEXECOPT_DODEFAULT = 0,
        /// <summary>
        /// Specifies that a prompt should be displayed to the user.
        /// </summary>
        OLECMDEXECOPT_PROMPTUSER = 1,
        /// <summary>
        /// Specifies that no prompt should be displayed to the user.
        /// </summary>
        OLECMDEXECOPT_DONTPROMPTUSER = 2,
        /// <summary>
        /// Displays help if no help topic exists for the specified command.
        /// </summary>
        OLECMDEXECOPT_SHOWHELP = 3,
    }
}
namespace ExamQueCollect.View.UserControls.QuestionInput.Aldedor.COM
{
    #region OLECMD Structures

    /// <summary>
    /// The OLECMD structure is used to specify a command identifier together with flags to indicate the command’s capabilities 
    /// and state.
    /// </summary>
    [ComVisible(true), StructLayout(LayoutKind.Sequential)]
    internal struct OLECMD
    {
        /// <summary>
        /// Field order and int size must match the native OLECMD layout; Sequential keeps the
        /// declared order.
        /// </summary>
        int cmdID;
        int cmdf;
    }

    #endregion
}

namespace ExamQueCollect.View.UserControls.QuestionInput.Aldedor.COM.IOleCommandTarget
{
    /// <summary>
    /// InterfaceIsIUnknown means calls go through the vtable, so the method order and the GUID must
    /// match the native interface exactly.
    /// </summary>
    [ComImport, ComVisible(true), Guid("b722bccb-4e68-101b-a2bc-00aa00404770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IOleCommandTarget
    {
        /// <summary>
        /// PreserveSig returns the HRESULT as an int instead of throwing, so callers must check it.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int QueryStatus(ref Guid pguidCmdGroup,
                        uint cCmds,
                        [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] OLECMD prgCmds,
                        ref IntPtr pCmdText);

        /// <summary>
        /// nCmdExecOpt takes the CommandOption values; pvaIn and pvaOut carry VARIANT arguments and
        /// results.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Exec(ref Guid pguidCmdGroup,
                        uint nCmdID,
                        uint nCmdExecOpt,
                        ref object pvaIn,
                        ref object pvaOut);
    }
}
namespace ExamQueCollect.View.UserControls.QuestionInput
{
    #region IHTMLSelectionObject Interface

    /// <summary>
    /// Dispatch binding calls members by DispId, so member order does not matter but each id must
    /// match the MSHTML selection object.
    /// </summary>
    [
        ComImport,
        ComVisible(true),
        TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable),
        Guid("3050f25A-98b5-11cf-bb82-00aa00bdce0b"),
        InterfaceType(ComInterfaceType.InterfaceIsIDispatch)
    ]
    interface IHTMLSelectionObject
    {
        /// <summary>
        /// Returns an IDispatch whose concrete range type depends on what is selected.
        /// </summary>
        [DispId(1001)]
        [return: MarshalAsAttribute(UnmanagedType.IDispatch)]
        Object createRange();

        [DispId(1002)]
        void empty();

        [DispId(1003)]
        void clear();

        [DispId(1004)]
        string EventType
        {
            // Marshalled as a BSTR; only DispId 1004 decides which property is read, not the
            // member name.
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    };

    #endregion
}

namespace ExamQueCollect.View.UserControls.QuestionInput
{
    /// <summary>
    /// Same names and numbers 0 to 4 as the platform's ready states; keep them unchanged so integer
    /// casts keep their meaning.
    /// </summary>
    public enum ReadyState
    {
        Uninitialized = 0,
        Loading = 1 ,
        Loaded = 2,
        Interactive = 3,
        Complete = 4,
    }
}
