/*
 * Reads a sale bill from its XML form and checks the text lines it formats. Also checks the
 * mapping between Command values and their text idents, in both directions.
 */
using System.Linq;
using Galviren;
using Xunit;

namespace Galviren.Tests.Models
{
    public class BillTests
    {
        private const string SaleXml = @"<?xml version=""1.0"" encoding=""windows-1250""?>
<uctenka>
  <guid>g-1</guid>
  <zariadenie><kod>FP1</kod></zariadenie>
  <polozky><kod>A1</kod><nazov>Rozok</nazov><polCena>0.30</polCena><mnozstvo>3</mnozstvo><jednCena>0.10</jednCena>
    <dph><hodnota>20</hodnota></dph><fontAtt>1</fontAtt><zlavaPolozky><zlava>10</zlava><zlavaSuma>0.01</zlavaSuma></zlavaPolozky></polozky>
  <celkom><text>Spolu</text><celkom>0.30</celkom><mena>EUR</mena><tlac>true</tlac></celkom>
  <platidla><kredit mena=""EUR"">0.20</kredit><hotovost>0.10</hotovost><halcelkom>0.01</halcelkom></platidla>
  <povely><povel><prikaz>VKLAD_HOTOVOSTI;10;vklad</prikaz><predPredajom>true</predPredajom><odpovedat>true</odpovedat></povel></povely>
</uctenka>";

        [Fact]
        public void TextFormShowsDiscountTotalAndPayments()
        {
            var bill = Bill.BillFromXml(SaleXml, null);
            // With NormalLineLength 30 each line is a left part plus a right-aligned value. "  3 x
            // 0.10" has 10 characters, so the price pads to 20; "Zlava" has 5, so the discount
            // pads to 25.
            var lines = bill.ToStringList(new Bill.DefaultBillFormatSettings(bill.TotalInfo) { NormalLineLength = 30, SendDiscount = true, DiscountItemText = "Zlava" })
                .Select(x => x.Text).ToList();
            Assert.Equal("  3 x 0.10" + "0.33".PadLeft(20), lines[1]);
            // The item line shows 0.33 and the discount -0.03, which together give the 0.30 total.
            Assert.Equal("Zlava" + "-0.03".PadLeft(25), lines[2]);
            Assert.Contains("Spolu" + "0.30 EUR".PadLeft(25), lines);
            Assert.All(new[] { " 0.01", " 0.20 EUR", " 0.10" }, v => Assert.Contains(lines, x => x.EndsWith(v)));
        }

        [Fact]
        public void CommandIdentsMapBothWays()
        {
            Assert.Equal("UZAVIERKA_Z", Bill.GetCmdTextIdent(Command.DayReport));
            // Both the key=value form and a bare ident are parsed; an unknown ident gives an empty
            // result rather than an error.
            Assert.Equal(new[] { Command.PrintIntervalReport }, Bill.GetCommands("Command=INTERVALOVA_UZAVIERKA;Detail=True"));
            Assert.Equal(new[] { Command.CheckState2 }, Bill.GetCommands("KONTROLA_STAVU2"));
            Assert.Empty(Bill.GetCommands("NIECO"));
        }
    }
}
