using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EngineTests : GameTest
    {
        [Fact]
        public void ClickReachesTheButtonThroughTheCameraRayUnlessACloserColliderBlocksIt()
        {
            Run(1f);
            TextField field = Object.FindObjectOfType<TextField>();
            GameObject toggle = Host.Commands.Find("TextFieldToggle");

            GameObject cover = new GameObject("Cover");
            cover.transform.position = toggle.transform.position + new Vector3(0f, 0f, -1f);
            cover.AddComponent<BoxCollider>().size = new Vector3(10f, 10f, 0.1f);
            Click("TextFieldToggle");
            Assert.False(field.Inserting);

            Object.Destroy(cover);
            Engine.Step();
            Click("TextFieldToggle");
            Assert.True(field.Inserting);
        }

        [Fact]
        public void SceneLoaderFadesOutLoadsAfterTheFadeAndFadesInAfterTheWait()
        {
            Run(1f);
            SceneLoader loader = SceneLoader.Instance;
            Dictionary<string, float> at = new Dictionary<string, float>();
            float titleLoadedAt = -1f;
            loader.LoadScene(SceneID.TitleScene);
            float start = Time.time;
            for (int i = 0; i < 600; i++)
            {
                Engine.Step(Host.Program.FrameTime);
                foreach (string line in new[] { "LoadLevel", "FadeIn" })
                {
                    if (!at.ContainsKey(line) && Debug.Lines.Contains(line)) at[line] = Time.time;
                }
                if (titleLoadedAt < 0f && Application.loadedLevel == (int)SceneID.TitleScene) titleLoadedAt = Time.time;
            }

            Assert.True(Logged("FadeOut"));
            Assert.InRange(at["LoadLevel"] - start, loader.fadingTime - 0.05f, loader.fadingTime + 0.05f);
            Assert.Equal(at["LoadLevel"], titleLoadedAt);
            Assert.InRange(at["FadeIn"] - at["LoadLevel"], loader.fadeOutWaitTime - 0.05f, loader.fadeOutWaitTime + 0.05f);
            Assert.Same(loader, SceneLoader.Instance);
            Assert.False(loader.fader.enabled);
            Assert.Equal(FaderState.visible, loader.fader.state);
        }
    }
}
