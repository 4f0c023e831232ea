/*
 * Registers the game scene's managers as single instances. GameSceneManager and ITalkManager are
 * taken from components already present in the scene hierarchy.
 */
using UnityEngine;
using Zenject;

[CreateAssetMenu(fileName ="GameSceneInstaller",menuName ="Installers/GameSceneInstaller")]
public class GameSceneInstaller : ScriptableObjectInstaller<GameSceneInstaller>
{
    public override void InstallBindings()
    {
        // NonLazy makes the container create LevelManager as soon as the container is built.
        Container.BindInterfacesAndSelfTo<LevelManager>().AsSingle().NonLazy();
        Container.Bind<GameSceneManager>().FromComponentInHierarchy().AsSingle();
        Container.BindInterfacesAndSelfTo<InventoryManager>().AsSingle();
        Container.Bind<ITalkManager>().FromComponentInHierarchy().AsSingle();
    }
}
