/*
 * Loads a one-row item table over the booted one, then checks an AES round trip and
 * Util.convertObject on an enum array.
 */
using System.Collections.Generic;
using System.Text;
using TelnoVio.Cryptography;
using Xunit;

public class DataTests
{
    [Fact]
    public void ALoadedTableReplacesTheOldOneAndAWrongValueKeepsItsDefaultWhileTheRestFillIn()
    {
        TestGame.Boot(seconds: 0.1f);
        Assert.NotNull(DataTableManager.GetItemData(3001));

        DataTableManager.Instance.LoadIntoTable(EnumDataTables.ItemData,
            "[{\"ID\":7,\"Kind\":\"x\",\"Art\":\"doll\",\"UseByIllustration\":true,\"Weight\":3}]");

        // Kind "x" cannot be read into the numeric field, so it keeps 0 while Art and Weight are
        // still filled in.
        ItemData d = DataTableManager.GetItemData(7);
        Assert.Equal(0, d.Kind);
        Assert.Equal("doll", d.Art);
        Assert.Equal(3u, d.Weight);
        // The booted items are gone because the load replaces the table, and row 7 is then the
        // only illustration item.
        Assert.Null(DataTableManager.GetItemData(3001));
        Assert.Single(DataTableManager.GetIllasItem());
    }

    [Fact]
    public void DecryptionGivesBackExactlyTheTableTextAndEnumListsConvert()
    {
        byte[] key = new byte[32], iv = new byte[16], plain = Encoding.UTF8.GetBytes("[{\"ID\":1}]");
        AES.GenerateKey(key);
        AES.GenerateIV(iv);
        Assert.Equal(plain, AES.DecryptBytesToBytes(AES.EncryptBytesToBytes(plain, key, iv), key, iv));

        // The list mixes an enum name in lower case with a number, and 0L gives Otter.
        Assert.Equal(new[] { Shops.Sify, Shops.Otter }, Util.convertObject(new List<object> { "sify", 0L }, typeof(Shops[])));
    }
}
