/*
 * Tests that bundled assets load from per-bundle folders under a temporary root, with a blank
 * placeholder for a missing one, that the object cache hands one loaded asset to an owner, that
 * sounds end after their clip length, and that a bundle file name maps to its ID. Each test starts
 * from a reset engine world holding the settings, bundle and cache managers, and afterwards
 * restores the previous bundle root and resolver.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests.Core
{
    public class BundleAndAudioTests : IDisposable
    {
        /// <summary>
        /// A folder unique to each test instance (a new GUID), so no test sees another's bundle
        /// files.
        /// </summary>
        private readonly string _root;
        /// <summary>
        /// The bundle root in place before the test, put back in Dispose.
        /// </summary>
        private readonly string _rootBefore;

        public BundleAndAudioTests()
        {
            // Reset first, so the managers below are made in a fresh world.
            Player.Reset();
            _rootBefore = AssetBundle.root;
            _root = Path.Combine(Path.GetTempPath(), "game-tests-bundles-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_root);
            AssetBundle.root = _root;
            CoreBundleManager.UnloadLocalBundles();
            new GameObject("settings").AddComponent<GlobalSettingsManager>();
            new GameObject("bundles").AddComponent<BundleManager>();
            new GameObject("cache").AddComponent<ObjectCacheManager>();
        }

        public void Dispose()
        {
            // The resolver set by the audio test is cleared before bundles are unloaded and the
            // root restored; the temporary folder is deleted last, after the world is reset.
            AssetBundle.assetResolver = null;
            CoreBundleManager.UnloadLocalBundles();
            AssetBundle.root = _rootBefore;
            Player.Reset();
            Directory.Delete(_root, true);
        }

        [Fact]
        public void BundledAssetComesFromItsFolderAndAMissingOneIsABlankPlaceholder()
        {
            // The folder that stands for the bundle path Data/Text/Hello/ asked for below.
            Directory.CreateDirectory(Path.Combine(_root, "data_text_hello"));
            File.WriteAllText(Path.Combine(_root, "data_text_hello", "hello.txt"), "hi there");
            // A few frames run before any load is asked for.
            Player.Run(3);

            TextAsset text = null;
            Texture2D texture = null;
            GCR.instance.StartCoroutine(BundleManager.instance.LoadBundledAsset<TextAsset>("Data/Text/Hello/", t => text = t));
            GCR.instance.StartCoroutine(BundleManager.instance.LoadBundledAsset<Texture2D>("UI/Images/Missing/", t => texture = t, BundleLoadType.LoadAsset, BundleQueue.UI, AssetQualityLevel.Low, false, false));
            // Both loads run as coroutines; the test fails if they have not both called back
            // within 60 frames.
            Assert.True(Player.RunUntil(() => text != null && texture != null, 60));

            Assert.Equal("hi there", text.text);
            // The placeholder takes the last part of its path as its name and is 2 pixels wide.
            Assert.Equal("Missing", texture.name);
            Assert.Equal(2, texture.width);

            // The object cache hands out the same loaded asset while its owner holds it.
            GameObject owner = new GameObject("owner");
            Texture2D first = null, second = null;
            GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture2D>("UI/Images/Missing/", owner, BundleLoadType.LoadAsset, BundleQueue.UI, t => first = t));
            Assert.True(Player.RunUntil(() => first != null, 60));
            GCR.instance.StartCoroutine(ObjectCacheManager.instance.GetCachedObject<Texture2D>("UI/Images/Missing/", owner, BundleLoadType.LoadAsset, BundleQueue.UI, t => second = t));
            Assert.True(Player.RunUntil(() => second != null, 60));
            // The second request for the same path and owner gets the very object the first one
            // got.
            Assert.Same(first, second);
            ObjectCacheManager.instance.ClearCachedObject(owner);
            // Clearing the owner leaves nothing in the cache.
            Assert.Equal(0, ObjectCacheManager.instance.CachedCount);
        }

        [Fact]
        public void SoundPlayedByItsClipPathEndsAfterTheClipLength()
        {
            // Half a second of sound for every clip asked for.
            AssetBundle.assetResolver = (bundle, name, type) => type == typeof(AudioClip) ? AudioClip.Create(name, 22050, 1, 44100, false) : null;
            new GameObject("audio").AddComponent<AJPWAudioManager>();
            CoreAudioSource source = CoreAudioManager.CreateSource("Beep", null);
            source.bundledAssetsAudioClipPath = "Audio/Sounds/Beep/";
            Player.Run(5);

            CoreAudioManager.PlaySound(source);
            Assert.True(Player.RunUntil(() => CoreAudioManager.IsSoundPlaying(source), 60));
            float started = Time.time;
            Assert.True(Player.RunUntil(() => !CoreAudioManager.IsSoundPlaying(source), 120));
            Assert.InRange(Time.time - started, 0.45f, 0.55f);

            // Played again while it sounds, it takes over its one source: both callers hear the end.
            int ended = 0;
            CoreAudioManager.PlaySound(source, 0f, () => ended++);
            Assert.True(Player.RunUntil(() => CoreAudioManager.IsSoundPlaying(source), 60));
            Player.Run(5);
            CoreAudioManager.PlaySound(source, 0f, () => ended++);
            Assert.True(Player.RunUntil(() => ended == 2, 120));

            // The same through a sound def of the shipped audio chart: its object goes when the clip ends.
            RuntimeAudioObject sound = AudioManager.instance.PlaySound("1979");
            Assert.NotNull(sound);
            Assert.True(Player.RunUntil(() => sound.audioSource != null && sound.audioSource.isPlaying, 60));
            Assert.Single(AudioManager.instance.GetActiveAudioObjectsWithDefID("1979"));
            // 0.6 s runs just past the 0.5 s clip, so its object should be gone.
            Player.RunSeconds(0.6f);
            Assert.True(sound == null);
            Assert.Empty(AudioManager.instance.GetActiveAudioObjectsWithDefID("1979"));
        }

        [Fact]
        public void ABundleFileNameWithAQualitySuffixGivesTheIDWithItsSuffix()
        {
            // win32_levels_beach_lq.unity3d loses its platform prefix and extension, keeps the _lq
            // suffix and turns underscores into slashes.
            Assert.Equal("/levels/beach_lq/", BundleManager2.GetBundleIDFromFileName("win32_levels_beach_lq.unity3d"));
        }
    }
}
