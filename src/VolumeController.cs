/*
 * Reads and sets the volume level and display name of the Windows default speaker and microphone
 * through NAudio's Core Audio wrapper. Each public method first probes for a default endpoint with
 * HasDefaultDevice, then fetches the endpoint again and disposes it after one read or write, so a
 * change of default device is picked up on the next call. Speaker calls use the Multimedia role
 * and microphone calls the Communications role.
 */
using NAudio.CoreAudioApi;
using System;

namespace XSapp_WPF
{
    public class VolumeController
    {
        /// <summary>
        /// Used by the public methods to look up endpoints; the static helpers create and dispose
        /// their own enumerator instead.
        /// </summary>
        private MMDeviceEnumerator enumerator;

        public VolumeController()
        {
            enumerator = new MMDeviceEnumerator();
        }
        /// <summary>
        /// Takes the endpoint's scalar level, from 0.0 for silence to 1.0 for full; with no default
        /// speaker the call does nothing.
        /// </summary>
        public void SetMasterVolume(float volume)
        {
            if (HasDefaultDevice(DataFlow.Render))
            {
                using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
                device.AudioEndpointVolume.MasterVolumeLevelScalar = volume;
            }
        }

        public void SetMicrophoneVolume(float volume)
        {
            if (HasDefaultDevice(DataFlow.Capture))
            {
                using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Communications);
                device.AudioEndpointVolume.MasterVolumeLevelScalar = volume;
            }
        }

        public float GetMasterVolume()
        {
            if (HasDefaultDevice(DataFlow.Render))
            {
                using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Render, Role.Multimedia);
                return device.AudioEndpointVolume.MasterVolumeLevelScalar;
            }
            else
            {
                // With no speaker this returns 0, which callers cannot tell apart from a real
                // level of 0.
                return 0.0f;
            }
        }

        public float GetMicrophoneVolume()
        {
            if (HasDefaultDevice(DataFlow.Capture))
            {
                using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Communications);
                return device.AudioEndpointVolume.MasterVolumeLevelScalar;
            }
            else
            {
                return 0.0f;
            }
        }

        public string GetMasterName()
        {
            if (HasDefaultDevice(DataFlow.Render))
            {
                return GetDefaultDeviceName(DataFlow.Render);
            }
            else
            {
                // Fixed placeholder name returned when no default speaker exists.
                return "기본 스피커 장치 없음";
            }

        }

        public string GetMicrophoneName()
        {
            if (HasDefaultDevice(DataFlow.Capture))
            {
                using var device = enumerator.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Communications);
                return device.FriendlyName;
            }
            else
            {
                return "기본 마이크 장치 없음";
            }
        }

        private static string GetDefaultDeviceName(DataFlow dataFlow)
        {
            using var enumerator = new MMDeviceEnumerator();
            using var device = enumerator.GetDefaultAudioEndpoint(dataFlow, Role.Multimedia);
            return device.FriendlyName;
        }

        /// <summary>
        /// Finds a default endpoint by requesting it and catching the exception thrown when there
        /// is none; the probe uses the Multimedia role for both render and capture.
        /// </summary>
        private static bool HasDefaultDevice(DataFlow dataFlow)
        {
            using var enumerator = new MMDeviceEnumerator();
            try
            {
                enumerator.GetDefaultAudioEndpoint(dataFlow, Role.Multimedia).Dispose();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
