/*
 * Plays one video file filling the monitor, looping it and setting its volume from the config.
 * Playback follows only Start and Stop from the host, and a path changed while started plays at
 * once.
 */
using CydeRel;
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;

namespace EffectModules
{
    /// <summary>
    /// VideoEffectModule_v1.0 (also built as the mpveffectmodule.dll stand-in): plays the video its
    /// command or a switch names, or the one a design's config file holds, filling the monitor and
    /// looping.
    /// </summary>
    public class EffectView : ConfigEffectView
    {
        const string ConfigJson = @"{
  ""VideoPath"": { ""type"": ""folderSelect"", ""text"": ""视频"", ""value"": """" },
  ""Volume"": { ""type"": ""slider"", ""text"": ""音量"", ""value"": 0, ""min"": 0, ""max"": 100, ""tick"": 1 }
}";
        /// <summary>
        /// With manual behaviours the element plays or pauses only on Play and Pause calls, not on
        /// loading.
        /// </summary>
        MediaElement _media = new MediaElement { Stretch = Stretch.UniformToFill, LoadedBehavior = MediaState.Manual, UnloadedBehavior = MediaState.Manual };
        /// <summary>
        /// Set between start and stop, so a new source plays only while started.
        /// </summary>
        bool _start;

        public EffectView(int monitorIndex, string dllPath)
            : base(ConfigJson, "VideoPath", "VideoEffectModule_v1.0", EffectConfigInfo.TYPE_VIDEO, monitorIndex, dllPath)
        {
            _media.MediaEnded += (s, e) =>
            {
                // Rewinds and plays again at the end so the video loops.
                _media.Position = TimeSpan.Zero;
                _media.Play();
            };
            Content = _media;
            Refresh();
        }

        protected override void Start()
        {
            _start = true;
            base.Start();
            _media.Play();
        }

        protected override void Stop()
        {
            _start = false;
            _media.Pause();
            base.Stop();
        }

        protected override void OnValueChange(string key, string value)
        {
            try
            {
                switch (key)
                {
                    case "VideoPath":
                        // Skips an unchanged path so that Refresh replaying the same item does not
                        // restart the video.
                        if (File.Exists(value) && _media.Source?.LocalPath != value)
                        {
                            _media.Source = new Uri(value);
                            if (_start) _media.Play();
                        }
                        break;
                    case "Volume":
                        // The slider's 0–100 maps to MediaElement's 0–1, so 40 gives 0.4.
                        _media.Volume = double.Parse(value) / 100;
                        break;
                }
            }
            catch
            {
            }
        }
    }
}
