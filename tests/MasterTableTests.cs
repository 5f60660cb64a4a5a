using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MasterTableTests
{
	// A table saved as the download saves it is read back through its ParameterM_* loader.
	[Fact]
	public void DownloadedTableIsReadBackThroughItsLoader()
	{
		TestEnv.Start();

		ParameterUpdateManager.CreateUpdateDirectory();
		Assert.True(ParameterUpdateManager.SaveLocalTable("M_attr", "{\"M_attr\":[[\"id\",\"name\"],[\"1\",\"fire\"],[\"2\",\"water\"]]}"));
		Assert.True(ParameterUpdateManager.SaveAll());
		Assert.True(ParameterUpdateManager.IsExistsAllUpdateTable());

		M_attr[] rows = ParameterM_attr.Get();
		Assert.Equal(2, rows.Length);
		Assert.Equal("water", rows[1].name);
	}
}
