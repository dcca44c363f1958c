using UnityEngine;
using Xunit;

public class SmokeTests : Scene
{
	[Fact]
	public void Logo_loads_title()
	{
		Host.Build(() => Add<Logo>("Logo"));
		Host.Run(6f);
		Assert.Equal(new[] { "Title" }, Loads);
	}
}
