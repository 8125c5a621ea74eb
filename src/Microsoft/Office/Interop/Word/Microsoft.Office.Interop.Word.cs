/*
 * Declares, as ComImport interfaces keyed by Word's GUIDs, the part of Word's object model the
 * program reaches: the application, documents, windows, ranges and the collections that lead from
 * one to another, plus small enums of Word constants. Each member carries its DispId and MarshalAs
 * attributes, which fix how values cross into and out of Word: strings as BSTR, objects as
 * interface pointers, optional arguments as ref VARIANTs. A caller usually starts at the
 * application or a Document, walks to Range objects through Paragraphs, StoryRanges, Tables or
 * Fields, and reads or edits their text and XML. Events take a separate path: a handler added
 * through ApplicationEvents2_Event reaches ApplicationEvents2_EventProvider, which attaches it to
 * Word's connection point.
 */
namespace Microsoft.Office.Interop.Word
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The handler of Word's window selection change event. The Selection arrives marshaled as a
    /// COM interface.
    /// </summary>
    public delegate void ApplicationEvents2_WindowSelectionChangeEventHandler([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] Selection Sel);

    /// <summary>
    /// One table cell; only its Range is declared. DefaultMember names Range, the DispId 0 member,
    /// as the type's default member for reflection-based late binding.
    /// </summary>
    [System.Reflection.DefaultMemberAttribute("Range")]
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("0002094E-0000-0000-C000-000000000046")]
    public interface Cell {
        
        /// <summary>
        /// The cell's contents as a range; in Word its text ends with the end-of-cell marker, so
        /// trim that before comparing cell text.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        Microsoft.Office.Interop.Word.Range Range {
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// The cells of one row, reached through Row.Cells; like Word's other collections it is indexed
    /// from 1.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("0002094A-0000-0000-C000-000000000046")]
    public interface Cells : System.Collections.IEnumerable {
        
        /// <summary>
        /// DispIds belong to each interface: Count is 2 here but 1 in Fields and 103 in
        /// ContentControls, so a new member's DispId must be copied from its own interface.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        int Count {
            [System.Runtime.InteropServices.DispIdAttribute(2)]
            get;
        }
        
        /// <summary>
        /// Index runs from 1 to Count; outside that range Word raises an error, which arrives as a
        /// COMException.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        Microsoft.Office.Interop.Word.Cell this[[System.Runtime.InteropServices.In()] int Index] {
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
    }
    /// <summary>
    /// A reviewer comment in a document, holding both its own text and the span of document text it
    /// is attached to.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("0002093D-0000-0000-C000-000000000046")]
    public interface Comment {
        
        /// <summary>
        /// The comment's own text, kept in the comments story, not the document text it annotates.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1003)]
        Microsoft.Office.Interop.Word.Range Range {
            [System.Runtime.InteropServices.DispIdAttribute(1003)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// The span of document text the comment is anchored to; Range and Scope are different
        /// stories, so their positions can't be compared.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1005)]
        Microsoft.Office.Interop.Word.Range Scope {
            [System.Runtime.InteropServices.DispIdAttribute(1005)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Removes the comment; the annotated Scope text stays in the document.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        void Delete();
    }

    /// <summary>
    /// The document's comments, indexed from 1.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("00020940-0000-0000-C000-000000000046")]
    public interface Comments : System.Collections.IEnumerable {
        
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        int Count {
            [System.Runtime.InteropServices.DispIdAttribute(2)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        Microsoft.Office.Interop.Word.Comment this[[System.Runtime.InteropServices.In()] int Index] {
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Anchors a new comment to Range with Text as its content. Because the interface is
        /// ComImport, C# lets a caller omit the ref and the optional argument, which then travels
        /// as a missing VARIANT.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Microsoft.Office.Interop.Word.Comment Add([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] Microsoft.Office.Interop.Word.Range Range, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.Optional()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object Text);
    }
    /// <summary>
    /// A content control, a bounded region of the document that can be locked against editing.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("EE95AFE3-3026-4172-B078-0E79DAB5CC3D")]
    public interface ContentControl {
        
        /// <summary>
        /// The text inside the control.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        Microsoft.Office.Interop.Word.Range Range {
            [System.Runtime.InteropServices.DispIdAttribute(1)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// While true the contents can't be edited; set it false before changing Range and back to
        /// true afterwards to keep the lock.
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
        /// Only wdContentControlRichText (0) is named in WdContentControlType; any other number
        /// Word returns is still held as an unnamed value of the enum.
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

    /// <summary>
    /// The document's content controls, enumerable with foreach through the GetEnumerator below.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("804CD967-F83B-432D-9446-C61A45CFEFF0")]
    public interface ContentControls : System.Collections.IEnumerable {
        
        /// <summary>
        /// DispId -4 is the standard COM enumerator member; the custom marshaler turns the
        /// IEnumVARIANT Word returns into an IEnumerator so foreach works, and new hides
        /// IEnumerable's GetEnumerator with this one.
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
        /// Index is passed as a VARIANT, so a boxed int position counting from 1 works.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        Microsoft.Office.Interop.Word.ContentControl this[[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.In()] object Index] {
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// A built-in Word dialog box, obtained from Dialogs by its WdWordDialog constant.
    /// </summary>
    [System.Reflection.DefaultMemberAttribute("Type")]
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("000209B8-0000-0000-C000-000000000046")]
    public interface Dialog {
        
        /// <summary>
        /// Shows the dialog and returns after the user closes it; the result says which button
        /// closed it, -1 for OK and 0 for Cancel. TimeOut may be omitted like other optional ref
        /// arguments.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(336)]
        int Show([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object TimeOut);
    }

    /// <summary>
    /// Word's built-in dialogs, looked up by dialog constant instead of position.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("00020910-0000-0000-C000-000000000046")]
    public interface Dialogs : System.Collections.IEnumerable {
        
        /// <summary>
        /// Index is the dialog's WdWordDialog value, e.g. wdDialogFileOpen (80) gets the File Open
        /// dialog.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        Microsoft.Office.Interop.Word.Dialog this[[System.Runtime.InteropServices.In()] Microsoft.Office.Interop.Word.WdWordDialog Index] {
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// All documents open in this Word instance; only Count is declared.
    /// </summary>
    [System.Reflection.DefaultMemberAttribute("Item")]
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("0002096C-0000-0000-C000-000000000046")]
    public interface Documents : System.Collections.IEnumerable {
        
        /// <summary>
        /// Zero when no document is open, the case in which Application.ActiveDocument can't be
        /// read.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        int Count {
            [System.Runtime.InteropServices.DispIdAttribute(2)]
            get;
        }
    }

    /// <summary>
    /// One field in a range, such as a TOC or TOA field. DefaultMember names Code, its DispId 0
    /// member.
    /// </summary>
    [System.Reflection.DefaultMemberAttribute("Code")]
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("0002092F-0000-0000-C000-000000000046")]
    public interface Field {

        /// <summary>
        /// The range holding the field's code, the instruction text between the field braces;
        /// assigning a Range replaces it.
        /// </summary>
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
        /// Read-only; wdFieldTOC (13) and wdFieldTOA (73) are the only types named, others arrive
        /// as unnamed enum values.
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
        
        /// <summary>
        /// The range holding what the field currently displays, as opposed to Code.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        Microsoft.Office.Interop.Word.Range Result {
            [System.Runtime.InteropServices.DispIdAttribute(4)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(4)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            set;
        }
        
        /// <summary>
        /// True shows this field's code instead of its result in the document window.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        bool ShowCodes {
            [System.Runtime.InteropServices.DispIdAttribute(9)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(9)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }
    }
    /// <summary>
    /// The fields of the range or document it came from, indexed from 1.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("00020930-0000-0000-C000-000000000046")]
    public interface Fields : System.Collections.IEnumerable {
        
        /// <summary>
        /// Counts only the fields of the object it was read from, so Range.Fields.Count covers that
        /// range alone.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        int Count {
            [System.Runtime.InteropServices.DispIdAttribute(1)]
            get;
        }
        
        /// <summary>
        /// Index counts from 1 up to Count.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        Microsoft.Office.Interop.Word.Field this[[System.Runtime.InteropServices.In()] int Index] {
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
    }
    /// <summary>
    /// An object such as a picture placed in line with the text, so it moves with the characters
    /// around it.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("000209A8-0000-0000-C000-000000000046")]
    public interface InlineShape {
        
        /// <summary>
        /// The position in the text that the shape occupies.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        Microsoft.Office.Interop.Word.Range Range {
            [System.Runtime.InteropServices.DispIdAttribute(2)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
    }
    /// <summary>
    /// Inline shapes of a range or document, indexed from 1 to Count.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("000209A9-0000-0000-C000-000000000046")]
    public interface InlineShapes : System.Collections.IEnumerable {
        
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        int Count {
            [System.Runtime.InteropServices.DispIdAttribute(1)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        Microsoft.Office.Interop.Word.InlineShape this[[System.Runtime.InteropServices.In()] int Index] {
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
    }
    /// <summary>
    /// Application-wide settings; a change here applies to the whole Word session, not to one
    /// document.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("000209B7-0000-0000-C000-000000000046")]
    public interface Options {
        
        /// <summary>
        /// When true, Word asks which converter to use on opening a file not in Word format;
        /// clearing it avoids that prompt during automated opens.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        bool ConfirmConversions {
            [System.Runtime.InteropServices.DispIdAttribute(22)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(22)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }
        
        /// <summary>
        /// Minutes between AutoRecover saves; 0 turns them off.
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
        /// IndexerName makes this indexer a property named DefaultFilePath, the name Word uses; C#
        /// callers still write options[path], e.g. options[WdDefaultFilePath.wdAutoRecoverPath] for
        /// the AutoRecover folder.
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
        
        /// <summary>
        /// When true, Word warns before saving, printing or sending a document that still has
        /// tracked changes or comments.
        /// </summary>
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
    /// One paragraph; Range (DispId 0) is its default member.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("00020957-0000-0000-C000-000000000046")]
    [System.Reflection.DefaultMemberAttribute("Range")]
    public interface Paragraph {
        
        /// <summary>
        /// The paragraph's text including its closing paragraph mark.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        Microsoft.Office.Interop.Word.Range Range {
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Count is how many paragraphs to step forward, one when omitted.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(324)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Microsoft.Office.Interop.Word.Paragraph Next([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] ref object Count);
        
        /// <summary>
        /// Like Next, but stepping backward.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(325)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Microsoft.Office.Interop.Word.Paragraph Previous([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] ref object Count);
        
        /// <summary>
        /// A string label stored on the paragraph, read and written as a BSTR.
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
    /// <summary>
    /// The paragraphs of a document or range, indexed from 1.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("00020958-0000-0000-C000-000000000046")]
    public interface Paragraphs : System.Collections.IEnumerable {
        
        /// <summary>
        /// Same DispId -4 enumerator pattern as ContentControls.GetEnumerator, letting foreach walk
        /// the paragraphs in turn.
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
        /// The first paragraph, the same one as this[1].
        /// </summary>
        [DispId(3)]
        Paragraph First { [DispId(3)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        
        /// <summary>
        /// Index counts from 1 up to Count.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        Microsoft.Office.Interop.Word.Paragraph this[[System.Runtime.InteropServices.In()] int Index] {
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// Word's application object. DispIds are those of Word's _Application dual interface.
    /// </summary>
    [ComImport, Guid("00020970-0000-0000-C000-000000000046")]
    public interface _Application {

        /// <summary>
        /// The document in the active window; when no document is open Word raises an error, seen
        /// as a COMException.
        /// </summary>
        [DispId(3)]
        Document ActiveDocument { [DispId(3)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// The active window, from which View and focus are reached.
        /// </summary>
        [DispId(4)]
        Window ActiveWindow { [DispId(4)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// The user's current selection or insertion point in the active window.
        /// </summary>
        [DispId(5)]
        Selection Selection { [DispId(5)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// The open documents; check Count before reading ActiveDocument.
        /// </summary>
        [DispId(6)]
        Documents Documents { [DispId(6)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Built-in dialogs, looked up by WdWordDialog.
        /// </summary>
        [DispId(19)]
        Dialogs Dialogs { [DispId(19)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Word's version as "major.minor", e.g. "15.0" for Word 2013.
        /// </summary>
        [DispId(24)]
        string Version { [DispId(24)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// Set-only: false stops Word redrawing the screen during a batch of edits; set it back to
        /// true, and call ScreenRefresh, to show the result.
        /// </summary>
        [DispId(26)]
        bool ScreenUpdating { [DispId(26)] [param: In] set; }

        /// <summary>
        /// The user name Word records as author of comments and tracked changes.
        /// </summary>
        [DispId(52)]
        string UserName { [DispId(52)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// Application-wide settings.
        /// </summary>
        [DispId(93)]
        Options Options { [DispId(93)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Redraws the screen once, even while ScreenUpdating is false.
        /// </summary>
        [DispId(301)]
        void ScreenRefresh();

        /// <summary>
        /// Groups several edits into one undo entry (Word 2010 and later).
        /// </summary>
        [DispId(486)]
        UndoRecord UndoRecord { [DispId(486)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    /// <summary>
    /// The application interface as the PIA exposes it: _Application plus its event source, so that
    /// a subscriber can cast it to ApplicationEvents2_Event. It has no members of its own.
    /// </summary>
    [ComImport, Guid("00020970-0000-0000-C000-000000000046")]
    public interface Application : _Application, ApplicationEvents2_Event {
    }

    /// <summary>
    /// Word's outgoing (source) interface for application events. Only WindowSelectionChange, DispId
    /// 12, is declared; the event provider below connects handlers to it.
    /// </summary>
    [ComImport, Guid("000209FE-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ApplicationEvents2 {

        /// <summary>
        /// DispId 12 here and the 12 the provider passes to ComEventsHelper must match, or handlers
        /// would not be called for this event.
        /// </summary>
        [DispId(12)]
        void WindowSelectionChange([In, MarshalAs(UnmanagedType.Interface)] Selection Sel);
    }

    /// <summary>
    /// The .NET event view of ApplicationEvents2. Casting Word's application to this interface and
    /// adding a handler makes the runtime create ApplicationEvents2_EventProvider for it.
    /// </summary>
    [ComEventInterface(typeof(ApplicationEvents2), typeof(ApplicationEvents2_EventProvider))]
    public interface ApplicationEvents2_Event {

        /// <summary>
        /// Adding a handler on the application cast to this interface goes through
        /// ApplicationEvents2_EventProvider; each call from Word passes the new Selection.
        /// </summary>
        event ApplicationEvents2_WindowSelectionChangeEventHandler WindowSelectionChange;
    }

    /// <summary>
    /// Event provider for a Word COM object: it joins and leaves Word's ApplicationEvents2 connection
    /// point through ComEventsHelper, by the event's DispId.
    /// </summary>
    internal sealed class ApplicationEvents2_EventProvider : ApplicationEvents2_Event {

        /// <summary>
        /// The Word COM object whose connection point receives the handlers; set once in the
        /// constructor.
        /// </summary>
        private readonly object _objectWord;

        /// <summary>
        /// The runtime constructs the provider, passing the COM object through which the event
        /// interface was reached.
        /// </summary>
        public ApplicationEvents2_EventProvider(object objectWord) {
            // Kept so every later add and remove targets the same COM object.
            _objectWord = objectWord;
        }

        /// <summary>
        /// No delegate is stored here; adding and removing go straight to ComEventsHelper.
        /// </summary>
        public event ApplicationEvents2_WindowSelectionChangeEventHandler WindowSelectionChange {
            // Combine finds or creates the sink for the ApplicationEvents2 IID on the COM object
            // and adds the handler under DispId 12; typeof(ApplicationEvents2).GUID reads its
            // GuidAttribute, so the IID follows that declaration.
            add { ComEventsHelper.Combine(_objectWord, typeof(ApplicationEvents2).GUID, 12, value); }
            // Remove looks up the same sink by the same IID and DispId and takes the handler out
            // of it.
            remove { ComEventsHelper.Remove(_objectWord, typeof(ApplicationEvents2).GUID, 12, value); }
        }
    }

    /// <summary>
    /// A Word document, declared with the GUID and DispIds of Word's _Document interface.
    /// </summary>
    [ComImport, Guid("0002096B-0000-0000-C000-000000000046")]
    public interface Document {

        /// <summary>
        /// The file name without its folder; FullName (DispId 29) adds the path.
        /// </summary>
        [DispId(0)]
        string Name { [DispId(0)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// The Word application, typed so it can be cast to ApplicationEvents2_Event.
        /// </summary>
        [DispId(1)]
        Application Application { [DispId(1)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// The application that owns the document, typed object as in the PIA; callers cast it.
        /// </summary>
        [DispId(1002)]
        object Parent { [DispId(1002)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }

        /// <summary>
        /// All comments in the document.
        /// </summary>
        [DispId(9)]
        Comments Comments { [DispId(9)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// All paragraphs of the main text.
        /// </summary>
        [DispId(16)]
        Paragraphs Paragraphs { [DispId(16)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Folder plus file name of the document.
        /// </summary>
        [DispId(29)]
        string FullName { [DispId(29)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// The document's tables of contents, indexed from 1.
        /// </summary>
        [DispId(31)]
        TablesOfContents TablesOfContents { [DispId(31)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// The document's tables of authorities; only Count is declared.
        /// </summary>
        [DispId(32)]
        TablesOfAuthorities TablesOfAuthorities { [DispId(32)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Setting true marks the document unchanged so Word won't ask to save it on close; false
        /// marks it changed.
        /// </summary>
        [DispId(40)]
        bool Saved { [DispId(40)] get; [DispId(40)] [param: In] set; }

        /// <summary>
        /// The window showing this document, whose View settings apply to it.
        /// </summary>
        [DispId(42)]
        Window ActiveWindow { [DispId(42)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Reaches each story (main text, footnotes, endnotes) by WdStoryType, since Range() covers
        /// only the main story.
        /// </summary>
        [DispId(56)]
        StoryRanges StoryRanges { [DispId(56)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// wdNoProtection (-1) when the document is unprotected; 0 to 3 name the kinds of editing
        /// restriction.
        /// </summary>
        [DispId(60)]
        WdProtectionType ProtectionType { [DispId(60)] get; }

        /// <summary>
        /// Makes this document the active one, so ActiveDocument and Application.Selection refer to
        /// it.
        /// </summary>
        [DispId(113)]
        void Activate();

        /// <summary>
        /// Times is optional; omitted, Word undoes (or redoes) one action. The result tells whether it did.
        /// </summary>
        [DispId(116)]
        bool Undo([In, Optional, MarshalAs(UnmanagedType.Struct)] ref object Times);

        /// <summary>
        /// Counterpart of Undo: redoes Times actions, one when omitted, and tells whether it did.
        /// </summary>
        [DispId(117)]
        bool Redo([In, Optional, MarshalAs(UnmanagedType.Struct)] ref object Times);

        /// <summary>
        /// The document's content controls.
        /// </summary>
        [DispId(508)]
        ContentControls ContentControls { [DispId(508)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// The document's custom XML parts, typed with the Office core interfaces from the
        /// Microsoft.Office.Core namespace.
        /// </summary>
        [DispId(521)]
        Microsoft.Office.Core.CustomXMLParts CustomXMLParts { [DispId(521)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// True when the document is marked as final (read-only).
        /// </summary>
        [DispId(527)]
        bool Final { [DispId(527)] get; }

        /// <summary>
        /// The whole document as a flat OPC package (pkg:package XML).
        /// </summary>
        [DispId(542)]
        string WordOpenXML { [DispId(542)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// A range of the main story from Start to End (character positions). Both are optional
        /// VARIANTs; omitted, the range covers the whole main story.
        /// </summary>
        [DispId(2000)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Range Range([In, Optional, MarshalAs(UnmanagedType.Struct)] ref object Start, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object End);
    }

    /// <summary>
    /// A window showing a document.
    /// </summary>
    [ComImport, Guid("00020962-0000-0000-C000-000000000046")]
    public interface Window {

        /// <summary>
        /// Display options of this window.
        /// </summary>
        [DispId(14)]
        View View { [DispId(14)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Gives keyboard focus to this window.
        /// </summary>
        [DispId(109)]
        void SetFocus();

        /// <summary>
        /// Scrolls obj (a Range) into view; Start true brings its start, false its end.
        /// </summary>
        [DispId(111)]
        void ScrollIntoView([In, MarshalAs(UnmanagedType.IDispatch)] object obj, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object Start);
    }

    /// <summary>
    /// Display settings of one window; only ShowFieldCodes can be written through this declaration.
    /// </summary>
    [ComImport, Guid("000209A5-0000-0000-C000-000000000046")]
    public interface View {

        /// <summary>
        /// True when all nonprinting characters are shown; ShowHiddenText (DispId 19) covers hidden
        /// text alone.
        /// </summary>
        [DispId(3)]
        bool ShowAll { [DispId(3)] get; }

        /// <summary>
        /// True shows field codes instead of field results throughout this window.
        /// </summary>
        [DispId(4)]
        bool ShowFieldCodes { [DispId(4)] get; [DispId(4)] [param: In] set; }

        [DispId(19)]
        bool ShowHiddenText { [DispId(19)] get; }

        /// <summary>
        /// True while the window is in reading layout.
        /// </summary>
        [DispId(45)]
        bool ReadingLayout { [DispId(45)] get; }
    }

    /// <summary>
    /// The user's selection or insertion point; only a few members are declared, the rest are
    /// reached through Range.
    /// </summary>
    [ComImport, Guid("00020975-0000-0000-C000-000000000046")]
    public interface Selection {

        /// <summary>
        /// Set-only: replaces the selected text with the value, or inserts it at the insertion
        /// point.
        /// </summary>
        [DispId(0)]
        string Text { [DispId(0)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        /// <summary>
        /// Direction is a collapse direction as a VARIANT, the start when omitted; afterwards the
        /// selection is an insertion point.
        /// </summary>
        [DispId(101)]
        void Collapse([In, Optional, MarshalAs(UnmanagedType.Struct)] ref object Direction);

        /// <summary>
        /// Deletes the selection, or Count units next to it when it is collapsed; returns the number
        /// of units deleted.
        /// </summary>
        [DispId(127)]
        int Delete([In, Optional, MarshalAs(UnmanagedType.Struct)] ref object Unit, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object Count);

        /// <summary>
        /// The selection as a Range, for calls Selection doesn't declare.
        /// </summary>
        [DispId(400)]
        Range Range { [DispId(400)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    /// <summary>
    /// The document's stories, indexed by story type (main text, footnotes, endnotes, ...).
    /// </summary>
    [ComImport, Guid("0002098C-0000-0000-C000-000000000046")]
    public interface StoryRanges : System.Collections.IEnumerable {

        /// <summary>
        /// Index is the story type, e.g. wdMainTextStory (1) gets the main story.
        /// </summary>
        [DispId(0)]
        Range this[[In] WdStoryType Index] { [DispId(0)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    /// <summary>
    /// A contiguous span of one story. Start and End are character positions in that story.
    /// </summary>
    [ComImport, Guid("0002095E-0000-0000-C000-000000000046")]
    [System.Reflection.DefaultMember("Text")]
    public interface Range {

        /// <summary>
        /// DispId 0 and the type's default member; setting it replaces the range's contents.
        /// </summary>
        [DispId(0)]
        string Text { [DispId(0)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(0)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        /// <summary>
        /// Start is at most End: Start 10 and End 15 span five characters, and Start equal to End
        /// is an empty insertion point.
        /// </summary>
        [DispId(3)]
        int Start { [DispId(3)] get; [DispId(3)] [param: In] set; }

        [DispId(4)]
        int End { [DispId(4)] get; [DispId(4)] [param: In] set; }

        /// <summary>
        /// Character formatting of the range.
        /// </summary>
        [DispId(5)]
        Font Font { [DispId(5)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Which story the range lies in, as a WdStoryType.
        /// </summary>
        [DispId(7)]
        WdStoryType StoryType { [DispId(7)] get; }

        /// <summary>
        /// Tables within the range, indexed from 1.
        /// </summary>
        [DispId(50)]
        Tables Tables { [DispId(50)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Paragraphs within the range.
        /// </summary>
        [DispId(59)]
        Paragraphs Paragraphs { [DispId(59)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Set its IncludeFieldCodes before reading Text to choose between field codes and field
        /// results.
        /// </summary>
        [DispId(62)]
        TextRetrievalMode TextRetrievalMode { [DispId(62)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Fields within the range.
        /// </summary>
        [DispId(64)]
        Fields Fields { [DispId(64)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Bullet and numbering format of the range.
        /// </summary>
        [DispId(68)]
        ListFormat ListFormat { [DispId(68)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// The owning Word application.
        /// </summary>
        [DispId(1000)]
        Application Application { [DispId(1000)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Table rows in the range.
        /// </summary>
        [DispId(303)]
        Rows Rows { [DispId(303)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// The PIA's indexed property Information[Type]; page and section numbers come back as int.
        /// </summary>
        [DispId(313)]
        object get_Information([In] WdInformation Type);

        /// <summary>
        /// The PIA's indexed property XML[DataOnly]: the range as WordprocessingML (w:wordDocument).
        /// </summary>
        [DispId(344)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_XML([In] bool DataOnly = false);

        /// <summary>
        /// The document containing the range.
        /// </summary>
        [DispId(409)]
        Document Document { [DispId(409)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// The range as a flat OPC package (pkg:package XML).
        /// </summary>
        [DispId(426)]
        string WordOpenXML { [DispId(426)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// The content control that contains the range.
        /// </summary>
        [DispId(501)]
        ContentControl ParentContentControl { [DispId(501)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Selects the range in the window, making it the Selection.
        /// </summary>
        [DispId(65535)]
        void Select();

        /// <summary>
        /// Sets Start and End in one call, e.g. SetRange(0, 0) for an empty range at the story's
        /// start.
        /// </summary>
        [DispId(100)]
        void SetRange([In] int Start, [In] int End);

        /// <summary>
        /// Collapses the range and moves it Count units (default one) of kind Unit; returns the
        /// number of units moved.
        /// </summary>
        [DispId(109)]
        int Move([In, Optional, MarshalAs(UnmanagedType.Struct)] ref object Unit, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object Count);

        /// <summary>
        /// Same contract as Selection.Delete, but acting on this range without moving the
        /// selection.
        /// </summary>
        [DispId(127)]
        int Delete([In, Optional, MarshalAs(UnmanagedType.Struct)] ref object Unit, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object Count);

        /// <summary>
        /// Adds a paragraph mark after the range; the range then extends to include the new
        /// paragraph.
        /// </summary>
        [DispId(161)]
        void InsertParagraphAfter();

        /// <summary>
        /// Replaces the range with the given WordprocessingML or flat OPC XML.
        /// </summary>
        [DispId(416)]
        void InsertXML([In, MarshalAs(UnmanagedType.BStr)] string XML, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object Transform);
    }

    /// <summary>
    /// Tables within a range, indexed from 1 to Count.
    /// </summary>
    [ComImport, Guid("0002094D-0000-0000-C000-000000000046")]
    public interface Tables : System.Collections.IEnumerable {

        /// <summary>
        /// Number of tables in the collection; 0 when the range holds none.
        /// </summary>
        [DispId(2)]
        int Count { [DispId(2)] get; }

        [DispId(0)]
        Table this[[In] int Index] { [DispId(0)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    /// <summary>
    /// One table; Range (DispId 0) is its default member.
    /// </summary>
    [ComImport, Guid("00020951-0000-0000-C000-000000000046")]
    [System.Reflection.DefaultMember("Range")]
    public interface Table {

        /// <summary>
        /// The whole table, all rows and cells.
        /// </summary>
        [DispId(0)]
        Range Range { [DispId(0)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// 1 for a top-level table, 2 for a table inside a cell of it, and so on.
        /// </summary>
        [DispId(108)]
        int NestingLevel { [DispId(108)] get; }
    }

    /// <summary>
    /// Rows of a table, indexed from 1 at the top.
    /// </summary>
    [ComImport, Guid("0002094C-0000-0000-C000-000000000046")]
    public interface Rows : System.Collections.IEnumerable {

        [DispId(0)]
        Row this[[In] int Index] { [DispId(0)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Adds a row before BeforeRow, or at the end of the table when it is omitted.
        /// </summary>
        [DispId(100)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Row Add([In, Optional, MarshalAs(UnmanagedType.Struct)] ref object BeforeRow);
    }

    /// <summary>
    /// One table row; DefaultMember names Range, its DispId 0 member.
    /// </summary>
    [ComImport, Guid("00020950-0000-0000-C000-000000000046")]
    [System.Reflection.DefaultMember("Range")]
    public interface Row {

        [DispId(0)]
        Range Range { [DispId(0)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// The row's cells, indexed from 1.
        /// </summary>
        [DispId(100)]
        Cells Cells { [DispId(100)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Removes the row and its contents from the table.
        /// </summary>
        [DispId(200)]
        void Delete();
    }

    /// <summary>
    /// Font formatting of a range; only Hidden is declared.
    /// </summary>
    [ComImport, Guid("00020952-0000-0000-C000-000000000046")]
    public interface Font {

        /// <summary>
        /// 0 not hidden, -1 (True) hidden, 9999999 (wdUndefined) mixed.
        /// </summary>
        [DispId(132)]
        int Hidden { [DispId(132)] get; }
    }

    /// <summary>
    /// Bullet and numbering formatting of a range.
    /// </summary>
    [ComImport, Guid("000209C0-0000-0000-C000-000000000046")]
    public interface ListFormat {

        /// <summary>
        /// The numbering definition in use, which ApplyListTemplate can give to another range.
        /// </summary>
        [DispId(70)]
        ListTemplate ListTemplate { [DispId(70)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// The kind of list the range is in; wdListNoNumbering (0) when it is in none.
        /// </summary>
        [DispId(74)]
        WdListType ListType { [DispId(74)] get; }

        /// <summary>
        /// Removes bullets or numbers from the range; NumberType limits it to one kind of list when
        /// given.
        /// </summary>
        [DispId(185)]
        void RemoveNumbers([In, Optional, MarshalAs(UnmanagedType.Struct)] ref object NumberType);

        /// <summary>
        /// The three Apply*Default methods give the range Word's default bullet, number or outline
        /// list; DefaultListBehavior may be omitted like other optional ref arguments.
        /// </summary>
        [DispId(212)]
        void ApplyBulletDefault([In, Optional, MarshalAs(UnmanagedType.Struct)] ref object DefaultListBehavior);

        [DispId(213)]
        void ApplyNumberDefault([In, Optional, MarshalAs(UnmanagedType.Struct)] ref object DefaultListBehavior);

        [DispId(214)]
        void ApplyOutlineNumberDefault([In, Optional, MarshalAs(UnmanagedType.Struct)] ref object DefaultListBehavior);

        /// <summary>
        /// Applies a numbering definition read from another ListFormat; ApplyTo takes a
        /// WdListApplyTo value such as wdListApplyToSelection (2).
        /// </summary>
        [DispId(215)]
        void ApplyListTemplate([In, MarshalAs(UnmanagedType.Interface)] ListTemplate ListTemplate, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object ContinuePreviousList, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object ApplyTo, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object DefaultListBehavior);
    }

    /// <summary>
    /// A list's numbering definition; the code only passes it from one ListFormat to another.
    /// </summary>
    [ComImport, Guid("0002098F-0000-0000-C000-000000000046")]
    public interface ListTemplate {
    }

    /// <summary>
    /// Controls how Range.Text is read; reached through Range.TextRetrievalMode.
    /// </summary>
    [ComImport, Guid("00020939-0000-0000-C000-000000000046")]
    public interface TextRetrievalMode {

        /// <summary>
        /// When true, Range.Text returns field codes instead of field results.
        /// </summary>
        [DispId(3)]
        bool IncludeFieldCodes { [DispId(3)] [param: In] set; }
    }

    /// <summary>
    /// One table of contents in the document.
    /// </summary>
    [ComImport, Guid("00020913-0000-0000-C000-000000000046")]
    public interface TableOfContents {

        /// <summary>
        /// The range holding the table's entries.
        /// </summary>
        [DispId(9)]
        Range Range { [DispId(9)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Rebuilds the entries from the document's current headings.
        /// </summary>
        [DispId(102)]
        void Update();
    }

    /// <summary>
    /// The document's tables of contents, indexed from 1 to Count.
    /// </summary>
    [ComImport, Guid("00020914-0000-0000-C000-000000000046")]
    public interface TablesOfContents : System.Collections.IEnumerable {

        [DispId(1)]
        int Count { [DispId(1)] get; }

        [DispId(0)]
        TableOfContents this[[In] int Index] { [DispId(0)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    /// <summary>
    /// One table of authorities in the document.
    /// </summary>
    [ComImport, Guid("00020911-0000-0000-C000-000000000046")]
    public interface TableOfAuthorities {

        [DispId(11)]
        Range Range { [DispId(11)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }

    /// <summary>
    /// The document's tables of authorities; only Count is declared.
    /// </summary>
    [ComImport, Guid("00020912-0000-0000-C000-000000000046")]
    public interface TablesOfAuthorities : System.Collections.IEnumerable {

        [DispId(1)]
        int Count { [DispId(1)] get; }
    }

    /// <summary>
    /// Calls must come in pairs: StartCustomRecord, the edits, then EndCustomRecord, after which
    /// Word shows them as one Undo entry named Name.
    /// </summary>
    [ComImport, Guid("E598E358-2852-42D4-8775-160BD91B7244")]
    public interface UndoRecord {

        [DispId(1)]
        void StartCustomRecord([In, MarshalAs(UnmanagedType.BStr)] string Name = "");

        [DispId(2)]
        void EndCustomRecord();
    }

    /// <summary>
    /// Word's Rectangle (a piece of a page's layout); only named by an alias, no members are used.
    /// </summary>
    [ComImport, Guid("ADD4EDF3-2F33-4734-9CE6-D476097C5ADA")]
    public interface Rectangle {
    }

    /// <summary>
    /// Each enum lists only a few of Word's constants; a value crosses to Word as its underlying
    /// int, so each number must equal Word's own.
    /// </summary>
    public enum WdStoryType { wdMainTextStory = 1, wdFootnotesStory = 2, wdEndnotesStory = 3 }

    /// <summary>
    /// Read through Document.ProtectionType.
    /// </summary>
    public enum WdProtectionType { wdNoProtection = -1, wdAllowOnlyRevisions = 0, wdAllowOnlyComments = 1, wdAllowOnlyFormFields = 2, wdAllowOnlyReading = 3 }

    public enum WdInformation { wdActiveEndAdjustedPageNumber = 1, wdActiveEndSectionNumber = 2, wdActiveEndPageNumber = 3 }

    public enum WdRevisionsView { wdRevisionsViewFinal = 0 }

    public enum WdRevisionsMarkup { wdRevisionsMarkupNone = 0 }

    public enum WdContentControlType { wdContentControlRichText = 0 }

    /// <summary>
    /// Unit for Move and Delete: wdCharacter (1) moves or deletes by characters.
    /// </summary>
    public enum WdUnits { wdCharacter = 1 }

    /// <summary>
    /// Compared with Field.Type to tell table-of-contents fields from table-of-authorities fields.
    /// </summary>
    public enum WdFieldType { wdFieldTOC = 13, wdFieldTOA = 73 }

    public enum WdFieldKind { wdFieldKindNone = 0 }

    /// <summary>
    /// Returned by ListFormat.ListType.
    /// </summary>
    public enum WdListType { wdListNoNumbering = 0, wdListListNumOnly = 1, wdListBullet = 2, wdListSimpleNumbering = 3, wdListOutlineNumbering = 4 }

    /// <summary>
    /// Passed as ApplyTo to ListFormat.ApplyListTemplate.
    /// </summary>
    public enum WdListApplyTo { wdListApplyToSelection = 2 }

    /// <summary>
    /// Index into Application.Dialogs.
    /// </summary>
    public enum WdWordDialog { wdDialogFileOpen = 80 }

    /// <summary>
    /// Index into Options.DefaultFilePath.
    /// </summary>
    public enum WdDefaultFilePath { wdAutoRecoverPath = 5 }

    public enum WdBuiltinStyle { wdStyleNormal = -1 }

    public enum WdBookmarkSortBy { wdSortByName = 0 }
}
