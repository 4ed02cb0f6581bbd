// Stand-ins for SDK namespaces that src names in `using` lines only (DOTween, I2 Localization,
// m4u, ArabicSupport, Google Analytics v4, CompleteProject, Google Play Games' BasicApi): nothing in
// them is called. A namespace exists in an assembly only through a type, hence one empty type each.
namespace DG.Tweening { class Namespace { } }
namespace I2.Loc { class Namespace { } }
namespace m4u { class Namespace { } }
namespace ArabicSupport { class Namespace { } }
namespace GoogleAnalyticsV4 { class Namespace { } }
namespace CompleteProject { class Namespace { } }
namespace GooglePlayGames.BasicApi { class Namespace { } }
namespace GooglePlayGames.BasicApi.Achievements { class Namespace { } }
namespace GooglePlayGames.BasicApi.SavedGame { class Namespace { } }
