namespace Microsoft.Office.Core
{
    using System.Runtime.InteropServices;
    using System.Collections;
    
    
    /// <summary>
    /// ComImport with the GUID makes this interface stand for the Office interface with the same
    /// GUID. Only the members declared here can be called. Calls go through IDispatch by DispId,
    /// so the members left out (the base's Application and Creator, Parent, SelectByID) need no slot.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.GuidAttribute("000CDB09-0000-0000-C000-000000000046")]
    public interface _CustomXMLParts : Microsoft.Office.Core._IMsoDispObj, IEnumerable {
        
        [System.Runtime.InteropServices.DispIdAttribute(1610809345)]
        int Count {
            [System.Runtime.InteropServices.DispIdAttribute(1610809345)]
            get;
        }
        
        /// <summary>
        /// DispId 0 is the default member. UnmanagedType.Struct passes Index as a VARIANT, so it is
        /// not limited to an int.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0)]
        Microsoft.Office.Core.CustomXMLPart this[[System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)] [System.Runtime.InteropServices.InAttribute()] object Index] {
            [System.Runtime.InteropServices.DispIdAttribute(0)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// DefaultParameterValue makes an omitted XML argument arrive as an empty string.
        /// SchemaCollection is an optional VARIANT.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610809347)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Interface)]
        Microsoft.Office.Core.CustomXMLPart Add([System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute("")] [System.Runtime.InteropServices.InAttribute()] string XML, [System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.InAttribute()] object SchemaCollection);
        
        /// <summary>
        /// The result is another parts collection holding only the parts in that namespace.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610809349)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.Interface)]
        Microsoft.Office.Core.CustomXMLParts SelectByNamespace([System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)] [System.Runtime.InteropServices.InAttribute()] string NamespaceURI);
        
        /// <summary>
        /// DispId -4 is DISPID_NEWENUM. The custom marshaler wraps the COM enumerator as an
        /// IEnumerator, and "new" hides IEnumerable.GetEnumerator so foreach goes through it.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(-4)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshal" +
            "er, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11" +
            "d50a3a")]
        new System.Collections.IEnumerator GetEnumerator();
    }

    /// <summary>
    /// Base of Office's dual interfaces (Application and Creator, DispIds 0x60020000 and up); no
    /// member of it is used.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("000C0300-0000-0000-C000-000000000046")]
    public interface _IMsoDispObj {
    }

    /// <summary>
    /// One custom XML part stored in the document package. Declared with the GUID and DispIds of
    /// Office's _CustomXMLPart interface, and called through IDispatch like _CustomXMLParts.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.GuidAttribute("000CDB05-0000-0000-C000-000000000046")]
    public interface CustomXMLPart : Microsoft.Office.Core._IMsoDispObj {

        /// <summary>
        /// The part's whole XML text.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610809351)]
        string XML {
            [System.Runtime.InteropServices.DispIdAttribute(1610809351)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Removes the part from the document.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1610809353)]
        void Delete();
    }

    /// <summary>
    /// The parts collection as the PIA exposes it (Document.CustomXMLParts); its members are those of
    /// _CustomXMLParts, whose GUID it shares.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("000CDB09-0000-0000-C000-000000000046")]
    public interface CustomXMLParts : Microsoft.Office.Core._CustomXMLParts {
    }
}
