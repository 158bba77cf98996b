using System;
using UnityEngine;
using Xunit;

/// <summary>In the level: the HUD, the pause and death menus, the dialog and message boxes.</summary>
public class InGameTests : GameTest
{
	static DialogBoxMessage Page(string text, string talker)
	{
		return new DialogBoxMessage { Text = text, TalkerSpriteName = talker };
	}

	[Fact]
	public void DialogBoxTypesPagesAdvancesOnClickAndSkipCloses()
	{
		DialogBox box = Scenes.DialogBox(null, Page("Hello there", "kid"), Page("Bye now", "cop"));
		bool closed = false;
		box.RegisterExitCallback(() => closed = true);
		UILabel label = box.MBLabel.GetComponent<UILabel>();
		box.Show();
		Engine.Step(3);
		Assert.Equal("Hell", label.text);
		Click(box.gameObject);
		Engine.Step();
		Assert.Equal("Hello there", label.text);
		Click(box.gameObject);
		Engine.Run(1f);
		Assert.Equal("Bye now", label.text);
		Assert.Equal("cop", box.TalkerSprite.spriteName);
		Click(box.SkipButton);
		Engine.Run(1f);
		Assert.True(closed);
		Assert.Equal(0f, box.GetComponent<UIPanel>().alpha);
		Assert.False(box.collider.enabled);
		Assert.Empty(Engine.Errors);
	}
}
