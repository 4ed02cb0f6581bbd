// Scene "Loading", the first scene: the services, the managers and SDK facades that live for the whole
// session (kept across scene loads), and the loading bar that LoadingManager drives.
using UnityEngine;
using UnityEngine.UI;

static class LoadingScene
{
    // Card ids index the art arrays (player id N is entry N-1, magic id 101+N is entry N); sized with room
    // for the server's catalogue.
    const int CardArt = 100;
    const int KeeperArt = 20;

    public static void Build()
    {
        // Services and its subclasses share one object, which Services.Awake keeps across scenes. The URL
        // fields point at the server stand-in: urlService = urlSTAGING + urlVersion + "/services/".
        GameObject services = B.Obj("Services");
        B.Add<Services>(services, s =>
        {
            s.entorno = Services.GameEnvironment.STAGING;
            s.urlSTAGING = Host.ServerUrl.TrimEnd('/');
            s.urlVersion = "";
        });
        services.AddComponent<BoxServices>();
        services.AddComponent<ShopServices>();
        services.AddComponent<LineupServices>();
        services.AddComponent<GameServices>();
        services.AddComponent<ClubServices>();
        services.AddComponent<UtilsServices>();

        // Managers that keep the player's data; the ones that do not call DontDestroyOnLoad themselves get
        // the generic component, since Home and Game use them after Loading is gone.
        B.Add<CollectionManager>(B.Obj("CollectionManager"));
        Persistent<BoxesManager>("BoxesManager");
        Persistent<IAPManager>("IAPManager");
        Persistent<ClubConnectionManager>("ClubConnectionManager");
        Persistent<ResourcesAnimationController>("ResourcesAnimationController");
        Persistent<PushNotificationsManager>("PushNotificationsManager");
        Persistent<RemoteImageRepository>("RemoteImageRepository");
        B.Add<PhotonManager>(B.Obj("PhotonManager"));
        B.Add<NetworkManager>(B.Obj("NetworkManager"));
        B.Add<CardImageHelper>(B.Obj("CardImageHelper"), h =>
        {
            h.playerSpritesEditor = B.Blanks(CardArt);
            h.magicSpritesEditor = B.Blanks(CardArt);
            h.keeperSpritesEditor = B.Blanks(KeeperArt);
            h.skillIcons = B.Blanks(11);
        });
        B.Add<NumberSpritesHelper>(B.Obj("NumberSpritesHelper"));
        B.Add<FacebookFacade>(B.Obj("FacebookFacade"));
        B.Add<Tellevik>(B.Obj("Tellevik"));
        GameObject sceneLoading = B.Obj("SceneLoadingManager");
        B.Add<SceneLoadingManager>(sceneLoading, m =>
        {
            GameObject blackness = B.Obj("Blackness", sceneLoading);
            blackness.AddComponent<Image>();
            m.m_blackness = blackness.AddComponent<FadeSprite>();
        });

        // SDK facades: they listen to the game's events in every scene (GoogleAnalyticsPRINOTRA also stores
        // "tutorial_started" when the tutorial begins).
        GameObject sdk = B.Obj("SDK");
        sdk.AddComponent<DontDestroyOnLoad>();
        sdk.AddComponent<GoogleAnalyticsV3>();
        sdk.AddComponent<GoogleAnalyticsPRINOTRA>();
        sdk.AddComponent<AchievementsPRINOTRA>();
        sdk.AddComponent<TapJoyPRINOTRA>();
        sdk.AddComponent<CrashlyticsPRINOTRA>();
        sdk.AddComponent<AppsFlyerPRINOTRA>();
        sdk.AddComponent<FacebookAnalyticsPRINOTRA>();
        sdk.AddComponent<AppsFlyerStart>();

        // The loading screen.
        GameObject canvas = B.Canvas("Canvas");
        B.Add<LoadingManager>(B.Obj("LoadingManager", canvas));
        B.Canvas("CanvasOverlay");
    }

    static void Persistent<T>(string name) where T : Component
    {
        GameObject go = B.Obj(name);
        go.AddComponent<DontDestroyOnLoad>();
        B.Add<T>(go);
    }
}
