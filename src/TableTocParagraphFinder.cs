/*
 * Picks the entries of a table of contents out of an ordered paragraph list. It scans for a
 * paragraph whose text is exactly "TABLE OF CONTENTS", accepts a table whose first row starts
 * close enough after it, and from that table keeps the paragraphs whose row looks like a numbered
 * entry ending in a number. The row and cell helpers walk the NextParagraph and PreviousParagraph
 * links and compare TableCell row, column and table id. Scanning stops once too many non-empty
 * paragraphs pass outside a table after the reference point.
 */
using System.Collections.Generic;
using Symenex.IQ.Build;

namespace Symenex.IQ.Extensions
{
    public class TableTocParagraphFinder : ITocParagraphFinder
    {
        private const string TocTag = "TABLE OF CONTENTS";

        //When looking for the toc-table, two consecutive non-empty paragraphs before it are tolerated
        //One after the tag TocTag, and one before the table.
        private const int MaxNonEmptyParagraphsBetweenTocTagAndTocTable = 1;

        /// <summary>
        /// Must be set, through the constructor or the property, before FindParagraphs enumerates
        /// it.
        /// </summary>
        public List<ParagraphIQ> Paragraphs { get; set; }

        public TableTocParagraphFinder() { }
        public TableTocParagraphFinder(List<ParagraphIQ> paragraphs)
        {
            Paragraphs = paragraphs;
        }

        public IEnumerable<ParagraphIQ> FindParagraphs()
        {
            var tocParagraphs = new List<ParagraphIQ>();

            bool tocTagParagraphFound = false;
            bool tocTableFound = false;
            ParagraphIQ tocTagParagraph = null;

            foreach (var paragraph in Paragraphs)
            {
                if (paragraph.Text == TocTag)
                {
                    tocTagParagraphFound = true;
                    tocTagParagraph = paragraph;
                }

                // While no table is accepted, each table paragraph is tested, with the distance
                // measured up to the first paragraph of its row.
                if (!tocTableFound && paragraph.InsideTable)
                {
                    if (tocTagParagraphFound)
                    {
                        var rowFirstParagraph = GetFirstParagraphOfTheRow(paragraph);
                        if (TocTableIsWithinAllowedDistance(tocTagParagraph, rowFirstParagraph))
                        {
                            tocTableFound = true;
                        }
                    }
                }

                // Leaving the table ends the accepted run; a later table can be accepted again if
                // it lies within the allowed distance.
                if (tocTableFound && !paragraph.InsideTable)
                {
                    tocTableFound = false;
                }

                //Inside toc table
                if (tocTableFound)
                {
                    if (ParagraphIsAValidTocParagraph(paragraph))
                    {
                        tocParagraphs.Add(paragraph);
                    }

                    // Moving the reference point to each table paragraph makes the distance check
                    // after the table count from the table's end rather than from the tag.
                    tocTagParagraph = paragraph;
                }
                //Outside toc table
                else
                {
                    // Outside a table the row lookup returns the paragraph itself, so the distance
                    // runs up to the current paragraph. With tag, A, B, C all non-empty, the check
                    // passes at B and the scan breaks at C.
                    var rowFirstParagraph = GetFirstParagraphOfTheRow(paragraph);
                    if (tocTagParagraphFound && !rowFirstParagraph.InsideTable)
                    {
                        if (!TocTableIsWithinAllowedDistance(tocTagParagraph, rowFirstParagraph))
                        {
                            break;
                        }
                    }
                }
            }

            return tocParagraphs;
        }

        /// <summary>
        /// Counts non-empty paragraphs after the reference paragraph and before the target,
        /// following NextParagraph; if the target is never reached, counting runs to the end of the
        /// list.
        /// </summary>
        private bool TocTableIsWithinAllowedDistance(ParagraphIQ tocTagParagraph, ParagraphIQ paragraph)
        {
            int nonEmptyParagraphs = 0;

            for (var p = tocTagParagraph; p != null && p != paragraph; p = p.NextParagraph)
            {
                if (!string.IsNullOrEmpty(p.Text.Trim()) && p != tocTagParagraph)
                {
                    nonEmptyParagraphs++;
                }
            }
            return nonEmptyParagraphs <= MaxNonEmptyParagraphsBetweenTocTagAndTocTable;
        }

        /// <summary>
        /// The test is made on the row, not on this paragraph alone, so every non-empty paragraph
        /// of a qualifying row is kept. If the row's last non-empty paragraph is its first, that
        /// paragraph needs a numbering pattern and a numeric last word. Otherwise the row's first
        /// cell must hold a single paragraph with a numbering pattern, and the row's last non-empty
        /// paragraph must end in a number.
        /// </summary>
        private bool ParagraphIsAValidTocParagraph(ParagraphIQ paragraph)
        {
            if (string.IsNullOrEmpty(paragraph.Text.Trim()))
                return false;

            var rowFirstParagraph = GetFirstParagraphOfTheRow(paragraph);
            var rowLastNonEmptyParagraph = GetLastNonEmptyParagraphOfTheRow(paragraph);

            //Determine if the table has a single cell
            var tableHasAOneCell = TableHasOnlyOneCell(rowFirstParagraph, rowLastNonEmptyParagraph);

            if (tableHasAOneCell)
            {
                if (rowFirstParagraph.NumberingPattern)
                {
                    return LastWordOfParagraphIsNumeric(rowFirstParagraph);
                }
            }
            else
            {
                //If the current cell has only one paragraph
                if (TableCellHasOnlyOneParagraph(rowFirstParagraph))
                {
                    //If the paragraph starts with a number and ends with a number, it' candidate
                    if (rowFirstParagraph.NumberingPattern && LastWordOfParagraphIsNumeric(rowLastNonEmptyParagraph))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private static bool TableHasOnlyOneCell(ParagraphIQ firstParagraphOfTheRow, ParagraphIQ lastNonEmptyParagraphOfTheRow)
        {
            return firstParagraphOfTheRow == lastNonEmptyParagraphOfTheRow;
        }

        /// <summary>
        /// Counts paragraphs of the same cell starting from the given one and stops at two; returns
        /// true only for exactly one, and false for a paragraph outside a table.
        /// </summary>
        private bool TableCellHasOnlyOneParagraph(ParagraphIQ paragraph)
        {
            ParagraphIQ nextParagraph = paragraph;
            ParagraphIQ currentParagraph = paragraph;
            int sameLineParagraphsCount = 0;

            while (nextParagraph != null && currentParagraph.InsideTable && nextParagraph.InsideTable)
            {
                if (currentParagraph.TableCell.Row != nextParagraph.TableCell.Row ||
                    currentParagraph.TableCell.Column != nextParagraph.TableCell.Column ||
                    currentParagraph.TableCell.TableId != nextParagraph.TableCell.TableId)
                {
                    break;
                }

                currentParagraph = nextParagraph;
                nextParagraph = nextParagraph.NextParagraph;
                sameLineParagraphsCount++;

                if (sameLineParagraphsCount > 1)
                {
                    break;
                }

            }

            return sameLineParagraphsCount == 1;
        }

        private bool LastWordOfParagraphIsNumeric(ParagraphIQ paragraph)
        {
            //The last word is preceded by a tab character, so we need to get the previous word
            var lastWord = paragraph.LastSentence.LastWord.PreviousWord;
            if (lastWord != null && lastWord.Numeric)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Walks back while the previous paragraph is in the same row and table; a paragraph
        /// outside a table is returned as it is.
        /// </summary>
        ParagraphIQ GetFirstParagraphOfTheRow(ParagraphIQ paragraph)
        {
            ParagraphIQ previousParagraph = paragraph;
            ParagraphIQ currentParagraph = paragraph;

            while (previousParagraph != null && currentParagraph.InsideTable && previousParagraph.InsideTable)
            {
                if (currentParagraph.TableCell.Row != previousParagraph.TableCell.Row ||
                    currentParagraph.TableCell.TableId != previousParagraph.TableCell.TableId)
                {
                    break;
                }

                currentParagraph = previousParagraph;
                previousParagraph = previousParagraph.PreviousParagraph;
            }

            return currentParagraph;
        }

        /// <summary>
        /// Steps back from the row's last paragraph over empty ones while they stay in that last
        /// cell. The result can therefore be an empty paragraph of an earlier cell, or null.
        /// </summary>
        ParagraphIQ GetLastNonEmptyParagraphOfTheRow(ParagraphIQ paragraph)
        {
            var lastParagraph = GetLastParagraphOfTheRow(paragraph);

            var lastNonEmptyParagraph = lastParagraph;

            while (lastNonEmptyParagraph != null && string.IsNullOrEmpty(lastNonEmptyParagraph.Text.Trim()) && lastNonEmptyParagraph.TableCell.Row == lastParagraph.TableCell.Row &&
                lastNonEmptyParagraph.TableCell.Column == lastParagraph.TableCell.Column && lastNonEmptyParagraph.TableCell.TableId == lastParagraph.TableCell.TableId)
            {
                lastNonEmptyParagraph = lastNonEmptyParagraph.PreviousParagraph;
            }

            return lastNonEmptyParagraph;

        }

        ParagraphIQ GetLastParagraphOfTheRow(ParagraphIQ paragraph)
        {
            ParagraphIQ nextParagraph = paragraph;
            ParagraphIQ currentParagraph = paragraph;

            while (nextParagraph != null && currentParagraph.InsideTable && nextParagraph.InsideTable)
            {
                if (currentParagraph.TableCell.Row != nextParagraph.TableCell.Row ||
                    currentParagraph.TableCell.TableId != nextParagraph.TableCell.TableId)
                {
                    break;
                }

                currentParagraph = nextParagraph;
                nextParagraph = nextParagraph.NextParagraph;
            }

            return currentParagraph;
        }
    }
}
