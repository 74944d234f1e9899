using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Core
{
	public class SingletonService : Singleton<SingletonService>
	{
	}

	public class SceneService : SingleSceneSingleton<SceneService>
	{
		protected override void Awake()
		{
			SetInstance(this);
		}
	}

	/// <summary>
	/// The game's singletons: one service instance for the whole run, one scene instance per scene.
	/// </summary>
	[Collection("Game")]
	public class SingletonTests
	{
		[Fact]
		public void Singleton_IsCreatedOnce_SurvivesSceneLoads_AndIsNotMadeAgainOnceDestroyed()
		{
			SingletonService first = Singleton<SingletonService>.Instance;
			Assert.NotNull(first);
			Assert.Same(first, Singleton<SingletonService>.Instance);
			Assert.True(Singleton<SingletonService>.Exists);

			SceneManager.LoadScene("SingletonTestScene");
			EngineLoop.Step();
			Assert.True(first != null);
			Assert.Same(first, Singleton<SingletonService>.Instance);

			Object.Destroy(first.gameObject);
			EngineLoop.Step();
			Assert.True(Singleton<SingletonService>.Instance == null);
			Assert.Empty(Object.StandInFindObjectsOfType<SingletonService>());
		}

		[Fact]
		public void SingleSceneSingleton_KeepsItsFirstOwner_AndClearsOnlyForIt()
		{
			SceneService owner = new GameObject("owner").AddComponent<SceneService>();
			SceneService duplicate = new GameObject("duplicate").AddComponent<SceneService>();
			Assert.Same(owner, SingleSceneSingleton<SceneService>.Instance);

			Object.Destroy(duplicate.gameObject);
			EngineLoop.Step();
			Assert.Same(owner, SingleSceneSingleton<SceneService>.Instance);

			Object.Destroy(owner.gameObject);
			EngineLoop.Step();
			Assert.False(SingleSceneSingleton<SceneService>.Exists);
			SceneService next = new GameObject("next").AddComponent<SceneService>();
			Assert.Same(next, SingleSceneSingleton<SceneService>.Instance);
		}
	}
}
