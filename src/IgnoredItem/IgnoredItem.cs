/*
 * Holds one ignored-item record: an identifier fixed at construction, the serialized positioned
 * paragraph id, when and by whom it was ignored, and a GroupWordsIQ link that IgnoredItemList uses
 * to find and delete items.
 */
using System;
using System.Xml.Linq;
using Symenex.IQ.Build;

namespace Symenex.IQ.Extensions.IgnoredItem
{
    public class IgnoredItem
    {
        public IgnoredItem(Guid id, string paragraphId, DateTime dateWhenItemWasIgnored,
           string userWhoIgnoredItem)
        {
            this.Id = id;
            this.SerializedPositionedParagraphId = paragraphId;
            this.DateWhenItemWasIgnored = dateWhenItemWasIgnored;
            this.UserWhoIgnoredItem = userWhoIgnoredItem;
        }

        public IgnoredItem(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; private set; }

        public string SerializedPositionedParagraphId { get; set; }

        public DateTime DateWhenItemWasIgnored { get; set; }

        public string UserWhoIgnoredItem { get; set; }

        public GroupWordsIQ GroupWordsIQ { get; set; }
    }
}
