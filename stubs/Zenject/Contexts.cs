// Stand-in for Zenject's installers and contexts: ScriptableObjectInstaller, a project container installed once
// (ProjectContext.Install) and, for each loaded scene holding a SceneContext, a child container that injects the scene.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenject
{
    public abstract class ScriptableObjectInstaller : ScriptableObject
    {
        public DiContainer Container { get; internal set; }
        public abstract void InstallBindings();
    }

    public abstract class ScriptableObjectInstaller<TDerived> : ScriptableObjectInstaller
        where TDerived : ScriptableObjectInstaller<TDerived>
    {
    }

    public class SceneContext : MonoBehaviour
    {
        public List<ScriptableObjectInstaller> Installers = new List<ScriptableObjectInstaller>();
        public DiContainer Container { get; private set; }

        internal void Run(DiContainer parent, IList<GameObject> roots)
        {
            Container = new DiContainer(parent);
            foreach (var installer in Installers.Where(i => i != null))
            {
                installer.Container = Container;
                installer.InstallBindings();
            }
            foreach (var root in roots) Container.Inject(root);
            Container.Start();
        }
    }

    /// <summary>
    /// Zenject's ProjectContext is a MonoBehaviour built from a ProjectContext prefab in Resources;
    /// here it is a static container that Install fills from one installer.
    /// </summary>
    public static class ProjectContext
    {
        public static DiContainer Container { get; private set; }

        public static void Install(ScriptableObjectInstaller installer) => Host.OnThread(() =>
        {
            Host.SceneBuilt -= OnSceneBuilt;
            Container = new DiContainer();
            installer.Container = Container;
            installer.InstallBindings();
            Container.Start();
            Host.SceneBuilt += OnSceneBuilt;
        });

        static void OnSceneBuilt(IList<GameObject> roots)
        {
            var context = roots.SelectMany(r => r.GetComponentsInChildren<SceneContext>(true)).FirstOrDefault();
            if (context != null) context.Run(Container, roots);
        }
    }
}
