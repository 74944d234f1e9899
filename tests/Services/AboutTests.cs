using System;
using System.IO;
using Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Services
{
	/// <summary>
	/// The About screen's texts, fetched for the company the channel reports.
	/// </summary>
	[Collection("Game")]
	public class AboutTests
	{
		private readonly GameFixture game;

		public AboutTests(GameFixture game)
		{
			this.game = game;
		}

		[Fact]
		public void AboutScreen_ShowsTheCompanysTwoTexts_ServedFromTheDocumentsAddress()
		{
			string folder = Path.Combine(game.Server.SheetsFolder, "cchl");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "yhxy.txt"), "User agreement");
			File.WriteAllText(Path.Combine(folder, "yszc.txt"), "Privacy policy");
			Environment.SetEnvironmentVariable("GAME_DOCS_URL", game.Server.Url);
			UnityCallSDK.Instance.companyName = "璀璨互联";
			try
			{
				AboutUI about = Scene.Create<AboutUI>("About");
				foreach (string text in new[] { "companyName", "xy", "zc" })
				{
					GameObject child = new GameObject(text);
					child.transform.SetParent(about.transform, false);
					Scene.Set(about, text, child.AddComponent<Text>());
				}
				about._xyRect = new GameObject("XY").AddComponent<RectTransform>();
				about._zcRect = new GameObject("ZC").AddComponent<RectTransform>();
				about.gameObject.SetActive(true);

				Assert.Equal("公司名称：璀璨互联", about.companyName.text);
				Assert.True(EngineLoop.RunUntil(() => about.xy.text == "User agreement" && about.zc.text == "Privacy policy", 200));
			}
			finally
			{
				UnityCallSDK.Instance.companyName = null;
				Environment.SetEnvironmentVariable("GAME_DOCS_URL", null);
				Directory.Delete(folder, true);
			}
		}
	}
}
