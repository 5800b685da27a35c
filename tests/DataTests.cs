using Xunit;

public class DataTests
{
    [Fact]
    public void ALoadedTableReplacesTheOldOneAndAWrongValueKeepsItsDefaultWhileTheRestFillIn()
    {
        TestGame.Boot(seconds: 0.1f);
        Assert.NotNull(DataTableManager.GetItemData(3001));

        DataTableManager.Instance.LoadIntoTable(EnumDataTables.ItemData,
            "[{\"ID\":7,\"Kind\":\"x\",\"Art\":\"doll\",\"UseByIllustration\":true,\"Weight\":3}]\0\0\0");

        ItemData d = DataTableManager.GetItemData(7);
        Assert.Equal(0, d.Kind);
        Assert.Equal("doll", d.Art);
        Assert.Equal(3u, d.Weight);
        Assert.Null(DataTableManager.GetItemData(3001));
        Assert.Single(DataTableManager.GetIllasItem());
    }
}
