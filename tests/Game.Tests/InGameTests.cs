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

	[Fact]
	public void MessageBoxShowsTapHintAfterThreeSecondsAndClosesAfterLastLine()
	{
		MessageBox box = Scenes.MessageBox(null, "Run!", "Jump!");
		int taps = 0, exits = 0;
		box.RegisterTapCallback(() => taps++);
		box.RegisterExitCallback(() => exits++);
		box.Show();
		UILabel label = box.MBLabel.GetComponent<UILabel>();
		Engine.Run(2.9f);
		Assert.Equal("Run!", label.text);
		Assert.False(box.TapIconContainer.activeSelf);
		Engine.Run(1f);
		Assert.True(box.TapIconContainer.activeSelf);
		Assert.Equal(1f, box.TapIcon.GetComponent<UIPanel>().alpha);
		Click(box.gameObject);
		Engine.Run(1f);
		Assert.Equal("Jump!", label.text);
		Assert.Equal(0f, box.TapIcon.GetComponent<UIPanel>().alpha);
		Click(box.gameObject);
		Click(box.gameObject);
		Engine.Run(1f);
		Assert.Equal(2, taps);
		Assert.Equal(1, exits);
		Assert.Equal(0f, box.GetComponent<UIPanel>().alpha);
		Assert.False(box.collider.enabled);
		Assert.Empty(Engine.Errors);
	}
}
