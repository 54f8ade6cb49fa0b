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
            var labelObject = new GameObject("Label");
            // Inactive until every field is set, so the bindings start up with their configuration
            // in place.
            labelObject.SetActive(false);
            var text = labelObject.AddComponent<Text>();
            var binding = labelObject.AddComponent<LocalizedBinding_uGUI>();
            Inspector.Set(binding, "text", text);
            Inspector.Set(binding, "key", "CANCEL2");
            Inspector.Set(binding, "sheetTitle", "General");
            Inspector.Set(binding, "useUppercase", true);
            var panel = labelObject.AddComponent<PausePanel>();
            var back = labelObject.AddComponent<BackkeyBinding>();
            Inspector.Set(back, "scriptWithMethodToInvoke", panel);
            Inspector.Set(back, "methodToInvoke", "Close");
            labelObject.SetActive(true);

            EngineLoop.Step();
            // useUppercase turns the sheet's text into capitals.
            Assert.Equal("NOT NOW", text.text);

            Input.SetKey(KeyCode.Escape, true);
            // With the key held over three steps, Close must still run exactly once.
            EngineLoop.Run(3);
            Assert.Equal(1, panel.Closed);
        }
    }
}
