/*
 * Provides shared parsing helpers for factories that turn stored ignored-item text into
 * IgnoredItem objects; subclasses implement the two abstract parsers. Tags are written in
 * entity-escaped form, such as &lt;Id&gt;. GetValue cuts out the text between a start and an end
 * tag and unescapes it. GetDateTime turns stored date text into a DateTime and falls back to
 * DateTime.Now when nothing parses.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Symenex.IQ.Extensions.IgnoredItem
{
    public abstract class IgnoredItemFactory
    {
        protected const string LessThan = "&lt;";
        protected const string GreaterThan = "&gt;";
        public abstract IgnoredItem GetIgnoredItem(string ignoredErrorXml);
       
        public abstract IEnumerable<IgnoredItem> GetIgnoredItems(string ignoredItemXml);

        /// <summary>
        /// Uses the first occurrence of each tag. For example,
        /// "&amp;lt;Id&amp;gt;x&amp;amp;lt;&amp;lt;/Id&amp;gt;" yields "x&amp;lt;" because
        /// &amp;amp; is decoded last, so each value is unescaped one level only. If a tag is
        /// absent, IndexOf returns -1 and Substring throws.
        /// </summary>
        protected string GetValue(string ignoredItemXml, string startTag, string endTag)
        {
            int indexOfStartTag = ignoredItemXml.IndexOf(startTag, StringComparison.Ordinal);
            int indexOfEndTag = ignoredItemXml.IndexOf(endTag, StringComparison.Ordinal);
            string value = ignoredItemXml.Substring(indexOfStartTag + startTag.Length, indexOfEndTag - (indexOfStartTag + startTag.Length));
            value = value.Replace(LessThan, "<");
            value = value.Replace(GreaterThan, ">");
            value = value.Replace("&amp;", "&");
            return value;
        }

        protected DateTime GetDateTime(string date)
        {
            DateTime dateTime;
            //Old format: "M/d/yyyy h:mm:ss tt"
            try
            {
                // Dates containing "M" are read by fixed offsets: month at 0-1, day at 3-4, year
                // at 6-9, with the time dropped. Any parse error here yields DateTime.Now.
                if (date.Contains("M"))
                {
                    // A single-digit month or day shifts these offsets and puts '/' inside the two
                    // characters read. Convert.ToInt32 then throws, and the catch returns
                    // DateTime.Now. A null date also ends in that catch, via Contains.
                    var month = Convert.ToInt32(date.Substring(0, 2));
                    var day = Convert.ToInt32(date.Substring(3, 2));
                    var year = Convert.ToInt32(date.Substring(6, 4));

                    return new DateTime(year, month, day);
                }
            }
            catch (Exception)
            {
                return DateTime.Now;
            }
            // The cultures are tried in order, month-first en-US before day-first en-GB, so text
            // that fits both is read month-first. Only a FormatException moves on to the next
            // culture, and if all three fail the current time is returned.
            CultureInfo[] cultureInfoArray = new[]{CultureInfo.CreateSpecificCulture("en-US"), 
                                                   CultureInfo.CreateSpecificCulture("en-GB"),
                                                   CultureInfo.CreateSpecificCulture("fr-CA"),
                                                   };
            foreach (var cultureInfo in cultureInfoArray)
            {
                try
                {
                    dateTime = DateTime.Parse(date, cultureInfo);
                }
                catch (FormatException)
                {
                    continue;
                }
                return dateTime;
            }
            return DateTime.Now;
        }
        /// <summary>
        /// The tag fields hold entity-escaped forms to pass to GetValue; for example, IdStartTag is
        /// "&amp;lt;Id&amp;gt;".
        /// </summary>
        protected readonly string IdStartTag = string.Format("{0}Id{1}", LessThan, GreaterThan);
        protected readonly string IdEndTag = string.Format("{0}/Id{1}", LessThan, GreaterThan);

        protected readonly string DateStartTag = string.Format("{0}Date{1}", LessThan, GreaterThan);
        protected readonly string DateEndTag = string.Format("{0}/Date{1}", LessThan, GreaterThan);

        protected readonly string UserWhoIgnoredErrorStartTag = string.Format("{0}UserWhoIgnoredError{1}", LessThan, GreaterThan);
        protected readonly string UserWhoIgnoredErrorEndTag = string.Format("{0}/UserWhoIgnoredError{1}", LessThan, GreaterThan);

        protected readonly string PositionedParagraphIdStartTag = string.Format("{0}PositionedParagraphId{1}", LessThan, GreaterThan);
        protected readonly string PositionedParagraphIdEndTag = string.Format("{0}/PositionedParagraphId{1}", LessThan, GreaterThan);
    }
}
