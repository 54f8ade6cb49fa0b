using System;
using System.IO;
using QuaraVio.Core.Binding;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace QuaraVio.Tests.Core
{
    /// <summary>C13: labels filled from the localisation sheets, and the back key calling a method.</summary>
    public class BindingTests
    {
        public class PausePanel : MonoBehaviour
        {
            public int Closed;

            public void Close()
            {
                Closed++;
            }
        }

        public BindingTests()
        {
            CoreScene.Start();
        }

        [Fact]
        public void C13_ALabelShowsItsKeysTextAndTheBackKeyCallsTheMethod()
        {
            string sheets = Path.Combine(Application.persistentDataPath, "Languages");
            Directory.CreateDirectory(Path.Combine(sheets, "en"));
            File.WriteAllText(Path.Combine(sheets, "en", "General.txt"), "PLAY=Race now\n");
            Environment.SetEnvironmentVariable("QUARAVIO_LOCALIZATION_PATH", sheets);
            var labelObject = new GameObject("Label");
            labelObject.SetActive(false);
            var text = labelObject.AddComponent<Text>();
            var binding = labelObject.AddComponent<LocalizedBinding_uGUI>();
            Inspector.Set(binding, "text", text);
            Inspector.Set(binding, "key", "PLAY");
            Inspector.Set(binding, "sheetTitle", "General");
            Inspector.Set(binding, "useUppercase", true);
            var panel = labelObject.AddComponent<PausePanel>();
            var back = labelObject.AddComponent<BackkeyBinding>();
            Inspector.Set(back, "scriptWithMethodToInvoke", panel);
            Inspector.Set(back, "methodToInvoke", "Close");
            labelObject.SetActive(true);

            EngineLoop.Step();
            Assert.Equal("RACE NOW", text.text);

            Input.SetKey(KeyCode.Escape, true);
            EngineLoop.Run(3);
            Assert.Equal(1, panel.Closed);
            Environment.SetEnvironmentVariable("QUARAVIO_LOCALIZATION_PATH", null);
        }
    }
}
