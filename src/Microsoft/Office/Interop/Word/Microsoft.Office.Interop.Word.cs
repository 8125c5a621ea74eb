namespace Microsoft.Office.Interop.Word
{

    /// <summary>
    /// The scope and name in TypeIdentifier make this delegate equivalent to the type of that name
    /// in the type library with the given GUID. That equivalence lets it subscribe to Word's window
    /// selection change event. The Selection arrives marshaled as a COM interface.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("00020905-0000-0000-c000"+
        "-000000000046", "Microsoft.Office.Interop.Word.ApplicationEvents2_WindowSelectionChangeEventHandler")]
    public delegate void ApplicationEvents2_WindowSelectionChangeEventHandler([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] Selection Sel);

    /// <summary>
    /// DefaultMember names Range, the member with DispId 0, as the cell's default member.
    /// </summary>
    [System.Reflection.DefaultMemberAttribute("Range")]
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifier()]
    [System.Runtime.InteropServices.GuidAttribute("0002094E-0000-0000-C000-000000000046")]
    public interface Cell {
        
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        Microsoft.Office.Interop.Word.Range Range {
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// Word collections are indexed from 1, so valid Index values run from 1 to Count.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("0002094A-0000-0000-C000-000000000046")]
    public interface Cells : System.Collections.IEnumerable {
        
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        int Count {
            [System.Runtime.InteropServices.DispIdAttribute(2)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        Microsoft.Office.Interop.Word.Cell this[[System.Runtime.InteropServices.In()] int Index] {
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
    }
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("0002093D-0000-0000-C000-000000000046")]
    public interface Comment {
        
        /// <summary>
        /// Range and Scope have separate DispIds, 1003 and 1005, so they are distinct members even
        /// though both return a Range.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1003)]
        Microsoft.Office.Interop.Word.Range Range {
            [System.Runtime.InteropServices.DispIdAttribute(1003)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(1005)]
        Microsoft.Office.Interop.Word.Range Scope {
            [System.Runtime.InteropServices.DispIdAttribute(1005)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Delete uses DispId 10 and takes no arguments.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        void Delete();
    }

    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("00020940-0000-0000-C000-000000000046")]
    public interface Comments : System.Collections.IEnumerable {
        
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        int Count {
            [System.Runtime.InteropServices.DispIdAttribute(2)]
            get;
        }
        
        /// <summary>
        /// As in Cells, Index starts at 1.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        Microsoft.Office.Interop.Word.Comment this[[System.Runtime.InteropServices.In()] int Index] {
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Text is optional and passed by ref as a VARIANT. C# 4 lets a COM caller omit both the
        /// argument and the ref keyword. InAttribute makes the marshaling one-way, into Word.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Microsoft.Office.Interop.Word.Comment Add([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] Microsoft.Office.Interop.Word.Range Range, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.Optional()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object Text);
    }
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("EE95AFE3-3026-4172-B078-0E79DAB5CC3D")]
    public interface ContentControl {
        
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        Microsoft.Office.Interop.Word.Range Range {
            [System.Runtime.InteropServices.DispIdAttribute(1)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// LockContents is read-write. Its setter marks the value as flowing into Word only.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        bool LockContents {
            [System.Runtime.InteropServices.DispIdAttribute(3)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(3)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }
        
        /// <summary>
        /// Type is read-write and takes a WdContentControlType value.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        Microsoft.Office.Interop.Word.WdContentControlType Type {
            [System.Runtime.InteropServices.DispIdAttribute(5)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(5)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }
    }

    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("804CD967-F83B-432D-9446-C61A45CFEFF0")]
    public interface ContentControls : System.Collections.IEnumerable {
        
        /// <summary>
        /// DispId -4 is DISPID_NEWENUM. The marshaler turns Word's enumerator into an IEnumerator,
        /// and "new" hides IEnumerable.GetEnumerator so foreach over content controls uses it.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(-4)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshal" +
            "er, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11" +
            "d50a3a")]
        new System.Collections.IEnumerator GetEnumerator();
        
        [System.Runtime.InteropServices.DispIdAttribute(103)]
        int Count {
            [System.Runtime.InteropServices.DispIdAttribute(103)]
            get;
        }
        
        /// <summary>
        /// Index is an object marshaled as a VARIANT, unlike the int indexes of the other
        /// collections here.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        Microsoft.Office.Interop.Word.ContentControl this[[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.In()] object Index] {
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
    }

    [System.Reflection.DefaultMemberAttribute("Type")]
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("000209B8-0000-0000-C000-000000000046")]
    public interface Dialog {
        
        /// <summary>
        /// TimeOut is an optional VARIANT passed by ref and can be omitted from C#. Show returns
        /// Word's int result.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(336)]
        int Show([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object TimeOut);
    }

    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("00020910-0000-0000-C000-000000000046")]
    public interface Dialogs : System.Collections.IEnumerable {
        
        /// <summary>
        /// The index is a WdWordDialog value rather than a position, and it selects a built-in
        /// dialog.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        Microsoft.Office.Interop.Word.Dialog this[[System.Runtime.InteropServices.In()] Microsoft.Office.Interop.Word.WdWordDialog Index] {
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
    }

    [System.Reflection.DefaultMemberAttribute("Item")]
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("0002096C-0000-0000-C000-000000000046")]
    public interface Documents : System.Collections.IEnumerable {
        
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        int Count {
            [System.Runtime.InteropServices.DispIdAttribute(2)]
            get;
        }
    }

    /// <summary>
    /// Code is the default member, with DispId 0. Its setter takes a Range marshaled as a COM
    /// interface.
    /// </summary>
    [System.Reflection.DefaultMemberAttribute("Code")]
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("0002092F-0000-0000-C000-000000000046")]
    public interface Field {

        [System.Runtime.InteropServices.DispIdAttribute(0)]
        Microsoft.Office.Interop.Word.Range Code {
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            set;
        }
        
        /// <summary>
        /// Type and Kind have only getters here, so they cannot be assigned through this interface.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        Microsoft.Office.Interop.Word.WdFieldType Type {
            [System.Runtime.InteropServices.DispIdAttribute(1)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        Microsoft.Office.Interop.Word.WdFieldKind Kind {
            [System.Runtime.InteropServices.DispIdAttribute(3)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        Microsoft.Office.Interop.Word.Range Result {
            [System.Runtime.InteropServices.DispIdAttribute(4)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
            // Result is settable like Code, with the Range passed in as an interface.
            [System.Runtime.InteropServices.DispIdAttribute(4)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            set;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        bool ShowCodes {
            [System.Runtime.InteropServices.DispIdAttribute(9)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(9)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }
    }
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("00020930-0000-0000-C000-000000000046")]
    public interface Fields : System.Collections.IEnumerable {
        
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        int Count {
            [System.Runtime.InteropServices.DispIdAttribute(1)]
            get;
        }
        
        /// <summary>
        /// As in Cells, Index starts at 1.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        Microsoft.Office.Interop.Word.Field this[[System.Runtime.InteropServices.In()] int Index] {
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
    }
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("000209A8-0000-0000-C000-000000000046")]
    public interface InlineShape {
        
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        Microsoft.Office.Interop.Word.Range Range {
            [System.Runtime.InteropServices.DispIdAttribute(2)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
    }
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("000209A9-0000-0000-C000-000000000046")]
    public interface InlineShapes : System.Collections.IEnumerable {
        
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        int Count {
            [System.Runtime.InteropServices.DispIdAttribute(1)]
            get;
        }
        
        /// <summary>
        /// As in Cells, Index starts at 1.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        Microsoft.Office.Interop.Word.InlineShape this[[System.Runtime.InteropServices.In()] int Index] {
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
    }
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("000209B7-0000-0000-C000-000000000046")]
    public interface Options {
        
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        bool ConfirmConversions {
            [System.Runtime.InteropServices.DispIdAttribute(22)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(22)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }
        
        /// <summary>
        /// SaveInterval is read and written as an int.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(45)]
        int SaveInterval {
            [System.Runtime.InteropServices.DispIdAttribute(45)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(45)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }
        
        /// <summary>
        /// IndexerName keeps DefaultFilePath as the member's name for this indexer. It is keyed by
        /// WdDefaultFilePath, and the path travels as a BSTR both ways.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerNameAttribute("DefaultFilePath")]
        [System.Runtime.InteropServices.DispIdAttribute(65)]
        string this[[System.Runtime.InteropServices.In()] Microsoft.Office.Interop.Word.WdDefaultFilePath Path] {
            [System.Runtime.InteropServices.DispIdAttribute(65)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(65)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(446)]
        bool WarnBeforeSavingPrintingSendingMarkup {
            [System.Runtime.InteropServices.DispIdAttribute(446)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(446)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }
    }
    /// <summary>
    /// DefaultMember names Range, the member with DispId 0.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("00020957-0000-0000-C000-000000000046")]
    [System.Reflection.DefaultMemberAttribute("Range")]
    public interface Paragraph {
        
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        Microsoft.Office.Interop.Word.Range Range {
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Count is an optional VARIANT passed by ref. If it is omitted from C# 4, the compiler
        /// passes Type.Missing.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(324)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Microsoft.Office.Interop.Word.Paragraph Next([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] ref object Count);
        
        /// <summary>
        /// Count works as in Next: an optional VARIANT, filled with Type.Missing when omitted.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(325)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Microsoft.Office.Interop.Word.Paragraph Previous([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] ref object Count);
        
        /// <summary>
        /// ID is read and written as a BSTR.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(204)]
        string ID {
            [System.Runtime.InteropServices.DispIdAttribute(204)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(204)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }
    }
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("00020958-0000-0000-C000-000000000046")]
    public interface Paragraphs : System.Collections.IEnumerable {
        
        /// <summary>
        /// DispId -4 with the enumerator marshaler makes foreach over paragraphs use Word's own
        /// enumeration.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(-4)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshal" +
            "er, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11" +
            "d50a3a")]
        new System.Collections.IEnumerator GetEnumerator();
        
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        int Count {
            [System.Runtime.InteropServices.DispIdAttribute(2)]
            get;
        }
        
        /// <summary>
        /// As in Cells, Index starts at 1.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        Microsoft.Office.Interop.Word.Paragraph this[[System.Runtime.InteropServices.In()] int Index] {
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
    }
}
