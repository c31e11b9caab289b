/*
 * Checks the four field link components in both of their modes. In reading mode, Value becomes a
 * mailto or tel link, or a paragraph. In edit mode, a change on the matching input or textarea
 * sets Value and calls ValueChanged with the new text. One list collects every ValueChanged call,
 * so the last assertion checks one call for each edit, in order.
 */
using System.Collections.Generic;
using Bunit;
using CYRAREX.ItemManager;

namespace CYRAREX.Tests
{
    public class LinkTests : BunitContext
    {
        [Fact]
        public void LinksShowTheirValueAndEditItInTheirInput()
        {
            Assert.Equal("mailto:ann@example.org", Render<MailLink>(p => p.Add(a => a.Value, "ann@example.org")).Find("a").GetAttribute("href"));
            Assert.Equal("tel:0400 000 000", Render<PhoneLink>(p => p.Add(a => a.Value, "0400 000 000")).Find("a").GetAttribute("href"));
            Assert.Equal("Ann", Render<SingleLineOfTextLink>(p => p.Add(a => a.Value, "Ann")).Find("p").TextContent);
            Assert.Equal("Notes", Render<MultipleLinesOfTextLink>(p => p.Add(a => a.Value, "Notes")).Find("p").TextContent);

            List<string> changed = new List<string>();
            IRenderedComponent<MailLink> mail = Render<MailLink>(p => p.Add(a => a.Edit, true).Add(a => a.ValueChanged, changed.Add));
            mail.Find("input[type=email]").Change("bob@example.org");
            IRenderedComponent<PhoneLink> phone = Render<PhoneLink>(p => p.Add(a => a.Edit, true).Add(a => a.ValueChanged, changed.Add));
            phone.Find("input[type=tel]").Change("0411");
            IRenderedComponent<SingleLineOfTextLink> text = Render<SingleLineOfTextLink>(p => p.Add(a => a.Edit, true).Add(a => a.ValueChanged, changed.Add));
            text.Find("input[type=text]").Change("Bob");
            IRenderedComponent<MultipleLinesOfTextLink> lines = Render<MultipleLinesOfTextLink>(p => p.Add(a => a.Edit, true).Add(a => a.ValueChanged, changed.Add));
            // The newline in the textarea's value is expected to come through unchanged in Value
            // and in ValueChanged.
            lines.Find("textarea").Change("Two\nlines");

            Assert.Equal(("bob@example.org", "0411", "Bob", "Two\nlines"), (mail.Instance.Value, phone.Instance.Value, text.Instance.Value, lines.Instance.Value));
            // The parent that binds Value hears of each edit.
            Assert.Equal(new[] { "bob@example.org", "0411", "Bob", "Two\nlines" }, changed);
        }
    }
}
