/*
 * Checks the document model built in two ways: from hand-written WordprocessingML passed through
 * TextIQ into a new DocumentIQ, and from text opened in a stub Word application. Package wraps
 * body XML and optional numbering and styles parts into one flat-OPC string, and P makes one
 * paragraph, with each tab as a run of its own. Build reads the package and disposes the TextIQ
 * once the model holds it, and AssertChain checks indexes, links and the all-stories list after
 * each change. The tests cover paragraph order and ids, and words and sentences that together give
 * back the paragraph's text. They also cover inserting, deleting and moving paragraphs, table
 * cells and contents rows, numbering and styles, fields with hidden and deleted text, rebuilding a
 * paragraph from new XML, and finding a contents line's page number.
 */
using System.Collections.Generic;
using System.Linq;
using Symenex.IQ.Build;
using Symenex.IQ.Build.Numbering;
using Symenex.IQ.Extensions;
using Xunit;

namespace Symenex.IQ.Extensions.Tests
{
    /// <summary>
    /// The document model: TextIQ reads a range's WordOpenXML, DocumentIQ.InsertTextIQ makes
    /// paragraphs, sentences, words and characters of it.
    /// </summary>
    public class DocumentModelTests
    {
        /// <summary>
        /// WordprocessingML's main namespace, bound to the w prefix in every part.
        /// </summary>
        private const string W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        /// <summary>
        /// Word's flat-OPC package with the given body and, when given, numbering and styles parts.
        /// </summary>
        private static string Package(string body, string numbering = null, string styles = null)
        {
            // A null part gives an empty string, so an optional numbering or styles part is left
            // out of the package entirely.
            System.Func<string, string, string> part = (name, xml) => xml == null ? string.Empty :
                "<pkg:part pkg:name=\"" + name + "\" pkg:contentType=\"application/xml\"><pkg:xmlData>" + xml + "</pkg:xmlData></pkg:part>";
            return "<?xml version=\"1.0\" standalone=\"yes\"?><?mso-application progid=\"Word.Document\"?>"
                + "<pkg:package xmlns:pkg=\"http://schemas.microsoft.com/office/2006/xmlPackage\">"
                + part("/word/document.xml", "<w:document xmlns:w=\"" + W + "\"><w:body>" + body + "<w:sectPr/></w:body></w:document>")
                + part("/word/numbering.xml", numbering == null ? null : "<w:numbering xmlns:w=\"" + W + "\">" + numbering + "</w:numbering>")
                + part("/word/styles.xml", styles == null ? null : "<w:styles xmlns:w=\"" + W + "\">" + styles + "</w:styles>")
                + "</pkg:package>";
        }

        private static string P(string text, string pPr = "")
        {
            // "a\tb" splits into "a" and "b" and gives a text run, a tab run and a text run. Empty
            // pieces make no text run, so P("") is an empty paragraph. Escape keeps &, < and >
            // from breaking the XML, and xml:space keeps spaces at the edges.
            return "<w:p>" + pPr + string.Concat(text.Split('\t').Select((s, i) => (i > 0 ? "<w:r><w:tab/></w:r>" : string.Empty)
                + (s.Length > 0 ? "<w:r><w:t xml:space=\"preserve\">" + System.Security.SecurityElement.Escape(s) + "</w:t></w:r>" : string.Empty))) + "</w:p>";
        }

        private static DocumentIQ Build(string package)
        {
            DocumentIQ documentIQ = new DocumentIQ();
            // With both flags false, field results stay while field codes and hidden text drop
            // out, as the field test shows.
            using (TextIQ textIQ = new TextIQ(package, false, false, NumberingEngine.HashtableNumberingKeyWords))
            {
                documentIQ.InsertTextIQ(textIQ, null);
            }
            return documentIQ;
        }

        private static void AssertChain(DocumentIQ documentIQ)
        {
            List<ParagraphIQ> listParagraphs = documentIQ.StoriesParagraphs[StoryType.Main];
            for (int i = 0; i < listParagraphs.Count; i++)
            {
                // Each paragraph's index equals its place in the list; the first paragraph has no
                // previous one and the last has no next one.
                Assert.Equal(i, listParagraphs[i].Position.ParagraphIndex);
                Assert.Same(i > 0 ? listParagraphs[i - 1] : null, listParagraphs[i].PreviousParagraph);
                Assert.Same(i + 1 < listParagraphs.Count ? listParagraphs[i + 1] : null, listParagraphs[i].NextParagraph);
            }
            // The main story is the only story in these documents, so the all-stories list must
            // equal it.
            Assert.Equal(listParagraphs, documentIQ.StoriesParagraphsAll);
        }

        [Fact]
        public void Document_BecomesParagraphsWithTheSameTextsInOrder_AndWordsParagraphsCarryTheirIds()
        {
            ExtensionWord extensionWord = TestSupport.Open(new Stubs.Word.WordApplication(), "First paragraph.\nSecond one, here.\n\nLast");

            extensionWord.InitializeDocumentIQ(System.DateTime.Now);

            List<ParagraphIQ> listParagraphs = extensionWord.DocumentIQ.StoriesParagraphs[StoryType.MainWordBody];
            // Four paragraphs, with the blank line kept as an empty paragraph.
            Assert.Equal(new[] { "First paragraph.", "Second one, here.", "", "Last" }, listParagraphs.Select(p => p.Text));
            Assert.Equal(listParagraphs.Count, listParagraphs.Select(p => p.Position.Id).Distinct().Count());
            // Model ids match Word's paragraph IDs one to one, in order.
            Assert.Equal(listParagraphs.Select(p => p.Position.Id), ((Microsoft.Office.Interop.Word.Document)extensionWord.Document).Paragraphs.Cast<Microsoft.Office.Interop.Word.Paragraph>().Select(p => p.ID));
            AssertChain(extensionWord.DocumentIQ);
        }

        [Fact]
        public void Words_CoverTheParagraphText_WithPunctuationTabAndSpaces()
        {
            const string stringText = "Hello, world.  It's\t12.5 well-known (A-12)!   Next";
            ParagraphIQ paragraph = Build(Package(P(stringText))).StoriesParagraphs[StoryType.Main][0];

            List<string> listWords = paragraph.WordsAll.Select(w => w.Text).ToList();
            // Punctuation is a word of its own, a run of spaces is one word and a tab is one word.
            // "12.5", "It's", "well-known" and "A-12" stay whole, and the paragraph mark ends the
            // list.
            Assert.Equal(new[] { "Hello", ",", " ", "world", ".", "  ", "It's", "\t", "12.5", " ", "well-known", " ", "(", "A-12", ")", "!", "   ", "Next", "\r" }, listWords);
            Assert.Equal(stringText + "\r", string.Concat(listWords));
            // The summed lengths of the words before a word are its offset in the paragraph.
            int intOffset = 0;
            foreach (SentenceIQ sentence in paragraph.Sentences)
            {
                foreach (WordIQ word in sentence.Words)
                {
                    Assert.Equal(word.Text, (stringText + "\r").Substring(intOffset, word.Length));
                    intOffset += word.Length;
                }
            }
            Assert.Equal(stringText.Length + 1, intOffset);
            // A sentence ends after its closing punctuation and the spaces that follow, so
            // trailing spaces belong to the earlier sentence, and the paragraph mark closes the
            // last one.
            Assert.Equal(new[] { "Hello, world.  ", "It's\t12.5 well-known (A-12)!   ", "Next\r" },
                paragraph.Sentences.Select(s => string.Concat(s.Words.Select(w => w.Text))));
            Assert.Equal(stringText.Length + 1, paragraph.Sentences.Sum(s => s.Length));
            // Index 7 is the tab: Hello, comma, space, world, period, two spaces, It's, tab. It
            // lies in the second sentence, and the word after it, 12.5, is numeric.
            WordIQ wordTab = paragraph.WordsAll[7];
            Assert.Equal(eWordType.PARAGRAPH, wordTab.WordType);
            Assert.True(wordTab.NextParagraphWord.Numeric);
            Assert.Equal("It's", wordTab.PreviousWord.Text);
            Assert.Equal(1, wordTab.Position.SentenceIndex);
            // Index 4 is the period that ends the first sentence.
            Assert.Equal(eWordType.SENTENCE, paragraph.WordsAll[4].WordType);
            Assert.Equal("\r", paragraph.LastSentence.LastWord.Text);
        }

        [Fact]
        public void Paragraphs_InsertedDeletedAndMoved_KeepLinksAndIndexes()
        {
            DocumentIQ documentIQ = Build(Package(P("a") + P("b") + P("c") + P("d")));
            List<ParagraphIQ> listParagraphs = documentIQ.StoriesParagraphs[StoryType.Main];

            // Inserts into the list that listParagraphs also refers to, so that list becomes a, b,
            // x, c, d.
            ParagraphIQ paragraphNew = documentIQ.InsertParagraph(StoryType.Body, 2);
            paragraphNew.InsertSentence(paragraphNew.Position.StoryType).InsertWord().InsertCharacter(0, 'x');
            documentIQ.DictionaryParagraphId.Add(paragraphNew.Position.Id, paragraphNew);
            // The paragraph was made in the model only, so its TextIQ holds no paragraph text.
            Assert.Null(paragraphNew.TextIQ.ParagraphText);
            Assert.Equal(new[] { "a", "b", "x", "c", "d" }, listParagraphs.Select(p => p.Text));
            Assert.DoesNotContain(listParagraphs.Take(2).Concat(listParagraphs.Skip(3)), p => p.Position.Id == paragraphNew.Position.Id);
            AssertChain(documentIQ);

            // Inserted first with the given id, giving "", a, b, x, c, d.
            ParagraphIQ paragraphWithId = documentIQ.InsertParagraph(StoryType.Main, 0, "77");
            Assert.Equal("77", paragraphWithId.Position.Id);
            Assert.Equal(0, paragraphWithId.Position.ParagraphIndex);
            AssertChain(documentIQ);

            ParagraphIQ paragraphB = listParagraphs[2];
            // Index 2 is now b. Deleting it clears its document and drops its id, which leaves "",
            // a, x, c, d.
            documentIQ.DeleteParagraph(StoryType.Main, 2);
            Assert.Null(paragraphB.Document);
            Assert.False(documentIQ.DictionaryParagraphId.ContainsKey(paragraphB.Position.Id));
            Assert.Equal(new[] { "", "a", "x", "c", "d" }, listParagraphs.Select(p => p.Text));
            AssertChain(documentIQ);

            // "d" goes right after "" (index 0): toIndex is the predecessor's index + 1.
            documentIQ.MoveParagraph(StoryType.Main, 4, 1);
            Assert.Equal(new[] { "", "d", "a", "x", "c" }, listParagraphs.Select(p => p.Text));
            AssertChain(documentIQ);
            // "a" goes right after "c" (index 4).
            documentIQ.MoveParagraph(StoryType.Main, 2, 5);
            Assert.Equal(new[] { "", "d", "x", "c", "a" }, listParagraphs.Select(p => p.Text));
            AssertChain(documentIQ);

            // Drops "a" at index 4, which leaves "", d, x, c.
            documentIQ.DeleteParagraph(StoryType.Main, 4);
            AssertChain(documentIQ);
            // A paragraph inserted without an id gets "78", one past the "77" given earlier.
            Assert.Equal("78", documentIQ.InsertParagraph(StoryType.Main, 0).Position.Id);
            AssertChain(documentIQ);
            // The comparer gives 0 for the same paragraph and a negative number when the first
            // paragraph comes earlier.
            Assert.Equal(0, DocumentIQ.GetCompareParagraphsPosition()(listParagraphs[1], listParagraphs[1]));
            Assert.True(DocumentIQ.GetCompareParagraphsPosition()(listParagraphs[0], listParagraphs[3]) < 0);
        }

        [Fact]
        public void TableTocParagraphFinder_FindsTheRowsOfATableOfContents()
        {
            string stringRows = string.Concat(new[] { new[] { "1.", "Introduction", "3" }, new[] { "2.", "Definitions", "5" }, new[] { "3.", "Term", "12" } }
                .Select(r => "<w:tr>" + string.Concat(r.Select(c => "<w:tc>" + P(c) + "</w:tc>")) + "</w:tr>"));
            // Paragraph indexes: heading 0, contents title 1, blank 2, the nine cells 3 to 11,
            // then the numbered heading at 12 and the body text at 13.
            DocumentIQ documentIQ = Build(Package(P("Agreement") + P("TABLE OF CONTENTS") + P("") + "<w:tbl>" + stringRows + "</w:tbl>"
                + P("1.\tIntroduction") + P("This agreement is made.")));
            List<ParagraphIQ> listParagraphs = documentIQ.StoriesParagraphs[StoryType.MainWordBody];

            // Index 7 is the second row's title cell. Row and Column are 1 there, so they count
            // from 0, while the first table's TableId is 1.
            ParagraphIQ paragraphCell = listParagraphs[7];
            Assert.True(paragraphCell.InsideTable);
            Assert.Equal(1, paragraphCell.TableCell.TableId);
            Assert.Equal(1, paragraphCell.TableCell.Row);
            Assert.Equal(1, paragraphCell.TableCell.Column);
            // "1." in the first cell matches the numbering pattern; the page number "3" at index 5
            // does not.
            Assert.True(listParagraphs[3].NumberingPattern);
            Assert.False(listParagraphs[5].NumberingPattern);

            List<ParagraphIQ> listToc = new TableTocParagraphFinder(listParagraphs).FindParagraphs().ToList();
            // The finder returns the nine cells and leaves out the title, the blank paragraph and
            // the numbered heading after the table.
            Assert.Equal(listParagraphs.Skip(3).Take(9).ToList(), listToc);
        }

        [Fact]
        public void Numbering_ComesFromTheNumberingPart()
        {
            // Abstract list 4 indents level 0 by 720 and marks level 1 isLgl with an indent of
            // 1440; num 2 points to that list.
            const string stringNumbering = "<w:abstractNum w:abstractNumId=\"4\"><w:lvl w:ilvl=\"0\"><w:pPr><w:ind w:left=\"720\" w:hanging=\"360\"/></w:pPr></w:lvl>"
                + "<w:lvl w:ilvl=\"1\"><w:isLgl/><w:pPr><w:ind w:left=\"1440\"/></w:pPr></w:lvl></w:abstractNum><w:num w:numId=\"2\"><w:abstractNumId w:val=\"4\"/></w:num>";
            // Normal is the default paragraph style; TOC1 has a right tab with a dot leader and
            // centred text.
            const string stringStyles = "<w:style w:type=\"paragraph\" w:default=\"1\" w:styleId=\"Normal\"/>"
                + "<w:style w:type=\"paragraph\" w:styleId=\"TOC1\"><w:pPr><w:tabs><w:tab w:val=\"right\" w:leader=\"dot\" w:pos=\"9350\"/></w:tabs><w:jc w:val=\"center\"/></w:pPr></w:style>";
            DocumentIQ documentIQ = Build(Package(
                P("Scope", "<w:pPr><w:numPr><w:ilvl w:val=\"0\"/><w:numId w:val=\"2\"/></w:numPr></w:pPr>")
                + P("Terms", "<w:pPr><w:numPr><w:ilvl w:val=\"1\"/><w:numId w:val=\"2\"/></w:numPr></w:pPr>")
                + P("Contents\t4", "<w:pPr><w:pStyle w:val=\"TOC1\"/></w:pPr>") + P("Plain"), stringNumbering, stringStyles));
            List<ParagraphIQ> listParagraphs = documentIQ.StoriesParagraphs[StoryType.Main];

            NumberingElement numberingElement = documentIQ.NumberingEngine.GetNumberingElement(listParagraphs[0]);
            Assert.Equal(eNumberingType.ListElement, numberingElement.Type);
            Assert.Equal("2", numberingElement.NumId);
            // Indents are in twentieths of a point, so 720 / 20 = 36.
            Assert.Equal(36f, numberingElement.Indent);
            Assert.Equal(36f, listParagraphs[0].Indent);
            Assert.Equal(eNumberingType.Legal, documentIQ.NumberingEngine.NumberingElements[listParagraphs[1]].Type);
            // Level 1 of num "2": 1440 / 20 = 72.
            Assert.Equal(72f, documentIQ.NumberingEngine.NumberingFactory.GetLeftIndentByIlfoAndIlvlInPoints("2", 1));
            // "Plain" has no numPr, so it has no numbering element; with no pStyle, it takes the
            // default style.
            Assert.Null(documentIQ.NumberingEngine.GetNumberingElement(listParagraphs[3]));
            Assert.Equal("TOC1", listParagraphs[2].StyleId);
            Assert.Equal(eJustfication.Center, listParagraphs[2].Justification);
            Assert.Equal("right", documentIQ.NumberingEngine.NumberingFactory.Styles["TOC1"].Tabs.Last().Adjustment);
            Assert.Equal("Normal", listParagraphs[3].StyleId);
        }

        [Fact]
        public void TextIQ_ReadsFieldsHiddenAndDeletedText()
        {
            // One paragraph: "See ", a PAGE field whose result is "7", hidden "hidden", deleted
            // "old" and bold " end".
            string stringPackage = Package("<w:p><w:r><w:t>See </w:t></w:r><w:r><w:fldChar w:fldCharType=\"begin\"/></w:r><w:r><w:instrText> PAGE </w:instrText></w:r>"
                + "<w:r><w:fldChar w:fldCharType=\"separate\"/></w:r><w:r><w:t>7</w:t></w:r><w:r><w:fldChar w:fldCharType=\"end\"/></w:r>"
                + "<w:r><w:rPr><w:vanish/></w:rPr><w:t>hidden</w:t></w:r><w:del><w:r><w:delText>old</w:delText></w:r></w:del><w:r><w:rPr><w:b/></w:rPr><w:t> end</w:t></w:r></w:p>");

            using (TextIQ textIQ = new TextIQ(stringPackage, false, false, null))
            {
                // The field code and the hidden text are left out, while the field result and the
                // deleted "old" stay.
                Assert.Equal("See 7old end\r", textIQ.MapText[0]);
                // The field code sits at offset 4, right after "See ", trimmed to "PAGE".
                Assert.Equal("PAGE", textIQ.MapFieldCodeText[0][4]);
                textIQ.RevisionsViewIsSetToFinal = true;
                Assert.Equal("See 7 end\r", textIQ.MapText[0]);
                DocumentIQ documentIQ = new DocumentIQ();
                documentIQ.InsertTextIQ(textIQ, null);
                ParagraphIQ paragraph = documentIQ.StoriesParagraphsAll[0];
                // The deletion is recorded as offset 5 (after "See 7") and length 3 ("old").
                Assert.Equal(new[] { 5, 3 }, paragraph.TrackChangesDeletedCorrections.Single());
                Assert.Equal(eFontStyle.Bold, paragraph.WordsAll.Single(w => w.Text == "end").CharactersList[0].FontStyle);
                Assert.Equal(eFieldCode.Result, paragraph.WordsAll.Single(w => w.Text == "7").CharactersList[0].FieldCode);
            }
            using (TextIQ textIQ = new TextIQ(stringPackage, true, true, null))
            {
                // With both flags true, the text holds the field's begin mark, its code and its
                // end mark but not the result "7", and the hidden text is kept.
                Assert.Equal("See \u0013 PAGE \u0015hiddenold end\r", textIQ.MapText[0]);
            }
        }

        [Fact]
        public void ChangeParagraphTextIQ_RebuildsTheParagraph()
        {
            DocumentIQ documentIQ = Build(Package(P("One.") + P("Two.")));
            ParagraphIQ paragraph = documentIQ.StoriesParagraphs[StoryType.Main][1];
            TextIQ textIQOld = paragraph.TextIQ;
            using (TextIQ textIQ = new TextIQ(Package(P("Two. Changed text.")), false, false, null))
            {
                // The new package's only paragraph is mapped as paragraph 0 of the body.
                textIQ.SetParagraphIndex(0, StoryType.Body);
                Assert.True(textIQ != textIQOld);
                // The call returns the paragraphs it changed, here only the one.
                Assert.Equal(new[] { paragraph }, documentIQ.ChangeParagraphTextIQ(paragraph, textIQ, null));
            }
            Assert.Equal("Two. Changed text.", paragraph.Text);
            Assert.Equal(2, paragraph.Sentences.Count);
            // The paragraph keeps its index of 1 while its text, its sentences and its TextIQ
            // change.
            Assert.Equal(1, paragraph.Position.ParagraphIndex);
            Assert.Equal("Two. Changed text.\r", paragraph.TextIQ.ParagraphText);
            textIQOld.Dispose();
            // The old TextIQ, though disposed, still gives the text it held.
            Assert.Equal("Two.\r", textIQOld.ParagraphText);
        }

        [Fact]
        public void SlideToNumberSameParagraph_FindsTheLastNumberOfATocLine()
        {
            ParagraphIQ paragraph = Build(Package(P("1.\tIntroduction\t5"))).StoriesParagraphs[StoryType.Main][0];
            Assert.True(paragraph.NumberingPattern);
            List<WordIQ> listWords = new List<WordIQ>();
            // Starts from the last word, the paragraph mark, returns the page number "5" and
            // collects one word into listWords.
            WordIQ word = DocumentIQ.SlideToNumberSameParagraph(paragraph.WordsAll.Last(), listWords, 1);
            Assert.Equal("5", word.Text);
            // The page number "5" is not a numbering pattern, while the leading "1." is.
            Assert.False(word.NumberingPattern);
            Assert.True(paragraph.WordsAll[0].NumberingPattern);
            Assert.Equal(DocumentIQ.TAB.ToString(), word.PreviousParagraphWord.Text);
            Assert.Equal(eWordType.PARAGRAPH, word.NextParagraphWord.WordType);
            Assert.Single(listWords);
            Assert.True(paragraph.LastSentence.LastWord.PreviousWord.Numeric);
        }

    }
}
