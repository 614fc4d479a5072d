/*
 * Wraps a Syncfusion PdfLoadedDocument opened from the document's local file at construction. Page
 * additions and removals stay in memory until SaveAndClose saves and closes the document, while
 * Close closes it without calling Save.
 */
using System;
using System.Linq;
using CYVIVEX.Document;

namespace CYVIVEX.Module.HotSpotting.DocumentWrapper
{
    public class PdfDocument
    {
        protected Syncfusion.Pdf.Parsing.PdfLoadedDocument _pdfDocument = null;
        protected DocumentClass Document { get; private set; }

        public PdfDocument(DocumentClass document)
        {
            Document = document;
            _pdfDocument = new Syncfusion.Pdf.Parsing.PdfLoadedDocument(document.LocalFullPath);
        }
        public int AddPage()
        {
           
            if (_pdfDocument != null)
            {
                // Appends a page sized like the current last page, with zero margins, and returns
                // its zero-based index.
                _pdfDocument.Pages.Insert(_pdfDocument.Pages.Count, _pdfDocument.Pages[_pdfDocument.Pages.Count - 1].Size, new Syncfusion.Pdf.Graphics.PdfMargins() { All = 0 });                
                return _pdfDocument.Pages.Count - 1;
            }            
            return -1;            
        }
        public bool RemovePage(int pageNumber)
        {
            // pageNumber is zero-based; an index at or past the page count returns false.
            if (pageNumber < _pdfDocument.Pages.Count)
            {
                _pdfDocument.Pages.RemoveAt(pageNumber);                
                return true;
            }            
            return false;
        }
        /// <summary>
        /// Matching ignores case. pageNo is one-based and ends as the last matching page, because
        /// the loop does not stop at the first hit; with no match it stays -1.
        /// </summary>
        public bool TextExists(string textSearch, out int pageNo)
        {
            pageNo = -1;
            bool found = false;
            int pageindex = 0;
            foreach (var page in _pdfDocument.Pages)
            {
                pageindex += 1;
               if( page.ExtractText().ToLower().Contains(textSearch.ToLower()))
               {
                    found = true;
                    pageNo = pageindex;
               }
            }
            return found;
        }
        public void  SaveAndClose()
        {
            _pdfDocument?.Save();
            _pdfDocument?.Close();
        }
        public void Close()
        {
            _pdfDocument?.Close();
        }

    }
}
