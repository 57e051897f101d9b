/*
 * A reset start with no saved user must open Login as the default user.
 */
using UnityEngine;
using Xunit;

public class SplashTests
{
	[Fact]
	public void SplashWithNoSavedUserGoesToLogin()
	{
		Harness.Reset();

		Assert.Equal("Login", Harness.Start());
		Assert.True(CacheManager.Instance.GetActiveUser().IsDefaultUser());
	}
}
