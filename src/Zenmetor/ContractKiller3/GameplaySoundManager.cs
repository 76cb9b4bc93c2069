/*
 * Plays gameplay explosion sounds on request through GameplaySoundMessage. The constructor maps
 * each Sound value to a reference parameter name. Init resolves each name to a sound path and then
 * to an effect from SoundManager, and subscribes to the message. Any sender can then post a Sound
 * and a world position, and OnPlaySound plays the matching effect there. Release empties the
 * effect table and unsubscribes. Init calls Release first, so calling it again does not add a
 * second subscription.
 */
namespace Zenmetor.ContractKiller3
{
    using System.Collections.Generic;
    using Zenmetor.SoundManager;
    using Zenmetor.ContractKiller3.Model;
    using UnityEngine;

    public class GameplaySoundMessage : Message
    {
        public interface ISubscriber : Message.ISubscriber
        {
            void OnPlaySound(GameplaySoundManager.Sound sound, Vector3 pos);
        }

        public void Send(GameplaySoundManager.Sound sound, Vector3 pos)
        {
            SendAll( m => (m as GameplaySoundMessage.ISubscriber).OnPlaySound(sound, pos) );
        }
    }

    public class GameplaySoundManager : GameplaySoundMessage.ISubscriber
    {
        public enum Sound
        {
            Explosion,
            SGExplosion,
            BarrelExplosion,
            CarExplosion
        }

        public GameplaySoundManager()
        {
            SoundParams[Sound.Explosion] = "explosion";
            SoundParams[Sound.SGExplosion] = "explosion_sentrygun";
            SoundParams[Sound.BarrelExplosion] = "explosion_barrel";
            SoundParams[Sound.CarExplosion] = "explosion_car";
            _sounds = new Dictionary<Sound, ISoundEffect>();
        }

        public void Init()
        {
            Release();
            foreach (var p in SoundParams)
            {
                AddSound(p.Key, p.Value);
            }
            GameMessenger.Get<GameplaySoundMessage>().Subscribe(this);
        }

        public void Release()
        {
            _sounds.Clear();
            if (_ambientSoundManager != null)
            {
                _ambientSoundManager.Release();
                _ambientSoundManager = null;
            }
            GameMessenger.Get<GameplaySoundMessage>().Unsubscribe(this);
        }

        /// <summary>
        /// The effect table is filled only by Init; without it the dictionary lookup throws for any
        /// sound.
        /// </summary>
        public void OnPlaySound(GameplaySoundManager.Sound sound, Vector3 pos)
        {
            _sounds[sound].Play(pos);
        }

        void AddSound(Sound sound, string paramName)
        {
            var ref_param = SoundsRef.GetString(Env.play.reference, paramName);
            Assertion.Check(ref_param != null, "Cannot find sound path for sound {0}", paramName);
            _sounds[sound] = SoundManager.Instance.GetEffect(ref_param);
        }

        Dictionary<Sound, string> SoundParams = new Dictionary<Sound, string>();

        Dictionary<Sound, ISoundEffect> _sounds;
        AmbientSounds _ambientSoundManager;
    }
}
