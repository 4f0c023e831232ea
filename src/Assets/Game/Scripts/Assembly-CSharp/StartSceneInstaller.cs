/*
 * Registers a single StartSceneManager.Settings instance, which the container constructs with the
 * TargetSceneIndex taken from the settings edited on this asset.
 */
using Zenject;
using UnityEngine;

[CreateAssetMenu(fileName ="StartSceneInstaller",menuName ="Installers/StartSceneInstaller")]
public class StartSceneInstaller :ScriptableObjectInstaller<StartSceneInstaller>
{
    public StartSceneManager.Settings StartSceneSettings;

    public override void InstallBindings()
    {
        Container.Bind<StartSceneManager.Settings>().AsSingle().WithArguments(StartSceneSettings.TargetSceneIndex);
    }
}
