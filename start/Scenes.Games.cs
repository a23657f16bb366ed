/*
 * Gathers the games' scene registrations behind one entry point. GameScenes calls one partial
 * method per game, and each game's own file supplies that method's body, as HorseRaceScenes does
 * by handing its builder to Player.AddScene.
 */
namespace Start
{
    public static partial class Scenes
    {
        /// <summary>Each game's scenes, each in its own file start/Scenes.&lt;Game&gt;.cs.</summary>
        static void GameScenes()
        {
            // The games are registered in the order of these calls.
            FunTargetScenes();
            Lucky12FruitScenes();
            GrandChanceScenes();
            HorseRaceScenes();
            LuckyCards12Scenes();
            LuckyCards12_LanvoNoScenes();
            LuckyCards16Scenes();
            PingPong1Scenes();
            PingPong2Scenes();
            VALNEVANScenes();
            FenroNoScenes();
            FunRouletteScenes();
            FunTripleChanceScenes();
            AlleLioScenes();
            AlreRoScenes();
            BraleTraScenes();
            DusKaDumScenes();
        }

        /// <summary>
        /// These are declared without bodies here. By the C# rules for partial methods, a
        /// declaration with no implementing part is dropped together with its call in GameScenes,
        /// so a game whose file defines no body is simply not registered.
        /// </summary>
        static partial void FunTargetScenes();
        static partial void Lucky12FruitScenes();
        static partial void GrandChanceScenes();
        static partial void HorseRaceScenes();
        static partial void LuckyCards12Scenes();
        static partial void LuckyCards12_LanvoNoScenes();
        static partial void LuckyCards16Scenes();
        static partial void PingPong1Scenes();
        static partial void PingPong2Scenes();
        static partial void VALNEVANScenes();
        static partial void FenroNoScenes();
        static partial void FunRouletteScenes();
        static partial void FunTripleChanceScenes();
        static partial void AlleLioScenes();
        static partial void AlreRoScenes();
        static partial void BraleTraScenes();
        static partial void DusKaDumScenes();
    }
}
