using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace FlappyAvatar
{
    public class SoundLIB
    {
        AudioEngine audioEngine;//Creates the engine created from the audio the sound played created by XNA Audiio
        WaveBank waveBank;
        SoundBank soundBank;

        AudioCategory soundEffectCategory;

        Cue[] SoundCue = new Cue[20];//List cue or simple queue that holds the sound temporarily until it is able to play that sound.
        Cue _BackgroundMusic;//This variable will hold the background music

        public SoundLIB(string AudioFile, string WaveBankFile, string SoundBankFile)
        {
            audioEngine = new AudioEngine(AudioFile);
            waveBank = new WaveBank(audioEngine, WaveBankFile);
            soundBank = new SoundBank(audioEngine, SoundBankFile);

            //Fetch SoundEffect volumes
            soundEffectCategory = audioEngine.GetCategory("SoundEffects");
        }

        //This will play a sound through out the game! 
        //Note that this is what we
        //will need to call any time we need a sound.
        public void PlaySound(String CueName)
        {
            audioEngine.Update(); //Marks the cues that have ended as stopped, freeing their slots
            for(int i = 0; i < SoundCue.Length; i++)
            {
                if (SoundCue[i] == null) //If the slot is empty
                {
                    SoundCue[i] = soundBank.GetCue(CueName);
                    FlappyAvatarGame.SoundVolume = (int)MathHelper.Clamp(FlappyAvatarGame.SoundVolume, 0, 10);
                    soundEffectCategory.SetVolume(MathHelper.Lerp(0f, 1f, (FlappyAvatarGame.SoundVolume / 10f))); //Set the volume of the sound effects
                    SoundCue[i].Play();
                    break;
                }
                else if (SoundCue[i].IsStopped)  //If the cue has stopped
                {
                    SoundCue[i].Dispose();
                    SoundCue[i] = null;

                    SoundCue[i] = soundBank.GetCue(CueName);
                    FlappyAvatarGame.SoundVolume = (int)MathHelper.Clamp(FlappyAvatarGame.SoundVolume, 0, 10);
                    soundEffectCategory.SetVolume(MathHelper.Lerp(0f, 1f, (FlappyAvatarGame.SoundVolume / 10f))); //Set the volume of the sound effects
                    SoundCue[i].Play();
                    break;
                }
                
            }
        }

        //This will play the background music for our game
        public void PlayMusic(String SoundName)
        {
            if (_BackgroundMusic == null)//If the _backgroundMusic varible is empty
            {
               _BackgroundMusic = soundBank.GetCue(SoundName);
               _BackgroundMusic.Play();   
            }
                //if some music is already playing and we want to return to previous location
            else if (_BackgroundMusic.IsPaused)//If the music was paused with PauseMusic();
            {
                _BackgroundMusic.Resume();  //resume music from previous spot
            }
        }
        //This will pause the current music that's playing in the game
        public void PauseMusic()
        {
            if (_BackgroundMusic != null) //If there is background music
                _BackgroundMusic.Pause();//pause it!
        }
        
        //This will resume the music that was paused with PauseMusic()
        public void ResumeMusic()
        {
            if ((_BackgroundMusic != null) && _BackgroundMusic.IsPaused)
                _BackgroundMusic.Resume();
        }

        //This will stop any current background music playing in the game
        public void ResetMusic()
        {
            if (_BackgroundMusic != null)
            {
                if (_BackgroundMusic.IsPlaying)
                    _BackgroundMusic.Stop(AudioStopOptions.Immediate);
                _BackgroundMusic.Dispose();
                _BackgroundMusic = null;
            }
        }

        public bool MusicIsPlaying()
        {
            if (_BackgroundMusic != null)
            {
                return _BackgroundMusic.IsPlaying;
            }
            else
            {
                return false;
            }
        }
        public bool MusicIsPaused()
        {
            if (_BackgroundMusic != null)
            {
                return _BackgroundMusic.IsPaused;
            }
            else
            {
                return false;
            }
        }
        public Cue GetCue(string SoundName)
        {
            return soundBank.GetCue(SoundName);
        }
    }
}
