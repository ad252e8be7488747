using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on that need no level.</summary>
public class RuleTests
{
	[Fact]
	public void ShieldsAbsorbDamageFirstAndTheOverflowGoesToTheHull()
	{
		var ship = new GameObject("Ship").AddComponent<ShipControl>();
		ship.hitPoints = 100;
		ship.shieldHP = 15;
		ship.ApplyDamage(10);
		Assert.Equal(5, ship.shieldHP);
		Assert.Equal(100, ship.hitPoints);
		ship.ApplyDamage(10);
		Assert.Equal(0, ship.shieldHP);
		Assert.Equal(95, ship.hitPoints);
	}

	[Fact]
	public void HeadingsRunCounterclockwiseFromUpAndConvertBothWays()
	{
		var ship = new GameObject("Ship").AddComponent<ShipControl>();
		Vector3 up = ship.QuaternionToUnitVector(Quaternion.Euler(0, 0, 0));
		Vector3 left = ship.QuaternionToUnitVector(Quaternion.Euler(0, 0, 90));
		Assert.True(Vector3.Distance(up, Vector3.up) < 1e-4f);
		Assert.True(Vector3.Distance(left, new Vector3(-1, 0, 0)) < 1e-4f);
		Assert.Equal(0, ship.VectorToZ(Vector3.up), 3);
		Assert.Equal(90, ship.VectorToZ(new Vector3(-1, 0, 0)), 3);
		Assert.Equal(217, ship.VectorToZ(ship.QuaternionToUnitVector(Quaternion.Euler(0, 0, 217))), 2);
	}

	[Theory]
	[InlineData(10, "<color=Red>10</color>/100")]
	[InlineData(20, "<color=Orange>20</color>/100")]
	[InlineData(40, "<color=Yellow>40</color>/100")]
	[InlineData(60, "60/100")]
	public void PercentagesAreColouredInFourBands(float current, string shown)
	{
		var gui = new GameObject("Ship").AddComponent<shipGUI>();
		Assert.Equal(shown, gui.colorizePercentage(current, 100));
	}
}
