/*
 * Binds the app-wide services as single instances and passes the SQL, ad and ad-logic settings
 * edited on this asset into their constructors through WithArguments. Every binding except
 * MessageManager is NonLazy, so those services are built as soon as the container is built rather
 * than on first request.
 */
using UnityEngine;
using Zenject;

[CreateAssetMenu(fileName ="GameSettingsInstaller",menuName ="Installers/GameSettingsInstaller")]
public class GameSettingsInstaller : ScriptableObjectInstaller<GameSettingsInstaller>
{
    public SQLSettings SQLSetting;
    public SQLHandler.SystemSQLTitles SystemSQLTitle;
    public ADInfo ADInfo;
    public ADLogicInfo ADLogicInfo;

    public override void InstallBindings()
    {
        Container.Bind<CommandHandler>().AsSingle().NonLazy();
        Container.Bind<SQLExecuteHandler>().AsSingle().WithArguments(SQLSetting.SQLExecuteHandlerSettings).NonLazy();
        Container.BindInterfacesAndSelfTo<SQLHandler>().AsSingle()
            .WithArguments(SQLSetting.SQLHandlerSettings,SystemSQLTitle)
            .NonLazy();
        Container.BindInterfacesAndSelfTo<MessageManager>().AsSingle();
        Container.BindInterfacesAndSelfTo<ADManager>().AsSingle().WithArguments(ADInfo,ADLogicInfo).NonLazy();
        Container.BindInterfacesAndSelfTo<TalkingDataController>().AsSingle().NonLazy();
    }

    /// <summary>
    /// Serializable so that Unity saves these nested settings on the installer asset and shows them
    /// in the inspector.
    /// </summary>
    [System.Serializable]
    public class SQLSettings
    {
        public SQLExecuteHandler.Settings SQLExecuteHandlerSettings;
        public SQLHandler.Settings SQLHandlerSettings;
    }
}
