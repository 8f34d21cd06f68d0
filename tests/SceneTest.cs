using System;
using System.Linq;
using Coffee.UIEffects;
using Example;
using UnityEngine;

namespace Tests
{
    /// <summary>A fresh example scene for each test, with sprites forest and sea and a 2 s clip.</summary>
    public abstract class SceneTest : IDisposable
    {
        protected readonly ExampleScene Scene = new ExampleScene(new[] { "forest", "sea", "clip:2" });

        public void Dispose() => Scene.Dispose();

        protected void Run(params string[] lines) => Array.ForEach(lines, Scene.Run);

        /// <summary>Each handler under the place's content parent as name=effect factor, in order.</summary>
        protected string Children(string place) => Engine.Invoke(() =>
        {
            var content = Scene.ContentParents[place];
            return string.Join(" ", Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).gameObject)
                .Select(g => $"{g.name}={g.GetComponent<UITransitionEffect>()?.effectFactor:0.##}"));
        });

        protected T Read<T>(Func<T> read) => Engine.Invoke(read);
    }
}
