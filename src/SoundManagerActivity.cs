/*
 * Plays sound effects and music through one lazily created component. getInstance builds it and
 * registers it with ActivityManager. Awake then attaches eight effect AudioSources and two music
 * AudioSources and loads the clips from Resources into static fields. Effects play on the first
 * idle channel after an optional delay, and requests made in the first half second after Awake are
 * ignored. Music alternates between the two music channels: the new track fades in while the other
 * fades out, and the fade coroutines are kept in a list so the next track can cancel them. The
 * mute flags are read when a clip starts, and they force its volume to zero rather than skip
 * playback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManagerActivity : Activity {

	protected static SoundManagerActivity _instance;
	/// <summary>
	/// Static, so these can be read without the instance, but they are null until Awake has run;
	/// Resources.Load returns null for a path it cannot find, which leaves that field null.
	/// </summary>
	public static AudioClip music_ambient;
	public static AudioClip music_ambient2;
	public static AudioClip music_enemies;
	public static AudioClip music_crhistmas;
	public static AudioClip steps;
	public static AudioClip cut_tree;
	public static AudioClip build;
	public static AudioClip step1;
	public static AudioClip step2;
	public static AudioClip step3;
	public static AudioClip step4;
	public static AudioClip eat;
	public static AudioClip drink;
	public static AudioClip character_au;
	public static AudioClip character_ye;
	public static AudioClip magic_prev;
	public static AudioClip pick;
	public static AudioClip character_cough;
	public static AudioClip drop_bag;
	public static AudioClip book_page;
	public static AudioClip bottle;
	public static AudioClip bubbles;
	public static AudioClip fishing;
	public static AudioClip take_water;
	public static AudioClip throw_water;
	public static AudioClip open_door;
	public static AudioClip close_door;
	public static AudioClip coin_increase;
	public static AudioClip create_tool;
	public static AudioClip create_potion;
	public static AudioClip create_material;
	public static AudioClip cooking;
	public static AudioClip foliage;
	public static AudioClip enemy_notify;
	public static AudioClip frog;
	public static AudioClip giant_potion;
	public static AudioClip heart;
	public static AudioClip magic_throw;
	public static AudioClip coin_decrease;
	public static AudioClip open_bag;
	public static AudioClip rock_drop;
	public static AudioClip spaceship1;
	public static AudioClip spaceship2;
	public static AudioClip torch;
	public static AudioClip sword1;
	public static AudioClip sword2;
	public static AudioClip tree_grow;
	public static AudioClip impact;
	public static AudioClip hoe1;
	public static AudioClip hoe2;
	public static AudioClip poof;
	public static AudioClip bell;
	public static AudioClip hammer_rock;
	public static AudioClip break_crystal;
	public static AudioClip wood;
	public static AudioClip night_ambient;
	public static AudioClip day_ambient;
	public static AudioClip torch_off;
	public static AudioClip alert;
	public static AudioClip click;
	public static AudioClip wish;
	public static AudioClip sheep;
	/// <summary>
	/// Fixed pool size: at most eight effects can sound at once, and every effect loop below
	/// indexes channels 0 to 7.
	/// </summary>
	protected const int channelNumber = 8;
	public AudioSource[] channels = new AudioSource[channelNumber];
	public AudioSource channelMusic1;
	/// <summary>
	/// Second music source for crossfades; PlayMusicCoroutine gives the incoming track whichever of
	/// the two is idle.
	/// </summary>
	protected AudioSource channelMusic2;
	/// <summary>
	/// Set while a fade coroutine runs on the matching music channel; PlayMusicCoroutine cancels
	/// the stored fades only when one of these is true.
	/// </summary>
	protected bool fading_channel1 = false;
	protected bool fading_channel2 = false;
	// The music fades running, the ones a new track stops.
	private List<Coroutine> music_fades = new List<Coroutine>();
	public bool b_music_muted = false;
	public bool b_sounds_muted = false;

	/// <summary>
	/// Creates the component on a new GameObject the first time and returns the same instance
	/// afterwards. Awake runs inside AddComponent on the new active object, so the channels and
	/// clips are ready when this returns.
	/// </summary>
	public static SoundManagerActivity getInstance(){
		if(_instance == null){
			_instance = new GameObject("SoundManagerActivity").gameObject.AddComponent<SoundManagerActivity>();

			ActivityManager.getInstance().register(_instance);

			moveToActivitiesGroup(_instance);

			ActivityManager.getInstance().addActivityToExceptionList(_instance);
		}
		
		return _instance;
	}

	protected virtual void Awake(){

		for (int i = 0; i < channelNumber; i++)
		{
			channels[i] = gameObject.AddComponent<AudioSource>();
			ConfigureChannel(channels[i]);
		}

		channelMusic1 = gameObject.AddComponent<AudioSource>();
		ConfigureChannel(channelMusic1);

		channelMusic2 = gameObject.AddComponent<AudioSource>();
		ConfigureChannel(channelMusic2);


		// Paths are relative to a Resources folder and carry no file extension, as Resources.Load
		// expects.
		music_ambient = (AudioClip)Resources.Load ("Sounds/music/Silver Blue Light");
		music_ambient2 = (AudioClip)Resources.Load ("Sounds/music/Light Thought");

		music_enemies = (AudioClip)Resources.Load ("Sounds/music/Ossuary2");

		music_crhistmas = (AudioClip)Resources.Load ("Sounds/music/christmas");


		steps = (AudioClip)Resources.Load ("Sounds/fx/steps");
		cut_tree = (AudioClip)Resources.Load ("Sounds/fx/banging_tree");

		drop_bag = (AudioClip)Resources.Load ("Sounds/fx/bag");

		book_page = (AudioClip)Resources.Load ("Sounds/fx/book");

		bottle = (AudioClip)Resources.Load ("Sounds/fx/bottle");

		bubbles = (AudioClip)Resources.Load ("Sounds/fx/bubbles");

		fishing = (AudioClip)Resources.Load ("Sounds/fx/fishing");

		build = (AudioClip)Resources.Load ("Sounds/fx/build");

		throw_water = (AudioClip)Resources.Load ("Sounds/fx/throw_water");

		take_water = (AudioClip)Resources.Load ("Sounds/fx/take_water");

		step1 = (AudioClip)Resources.Load ("Sounds/fx/step1");

		step2 = (AudioClip)Resources.Load ("Sounds/fx/step2");

		step3 = (AudioClip)Resources.Load ("Sounds/fx/step3");

		step4 = (AudioClip)Resources.Load ("Sounds/fx/step4");


		open_door = (AudioClip)Resources.Load ("Sounds/fx/open_door");

		close_door = (AudioClip)Resources.Load ("Sounds/fx/close_door");

		coin_increase = (AudioClip)Resources.Load ("Sounds/fx/coin_increase");

		create_tool = (AudioClip)Resources.Load ("Sounds/fx/create_tool");

		create_potion = (AudioClip)Resources.Load ("Sounds/fx/create_potion");

		create_material = (AudioClip)Resources.Load ("Sounds/fx/create_material");

		cooking = (AudioClip)Resources.Load ("Sounds/fx/cooking");

		eat = (AudioClip)Resources.Load ("Sounds/fx/eat");

		drink = (AudioClip)Resources.Load ("Sounds/fx/drink");

		enemy_notify = (AudioClip)Resources.Load ("Sounds/fx/enemy_notify2");

		foliage = (AudioClip)Resources.Load ("Sounds/fx/foliage");

		frog = (AudioClip)Resources.Load ("Sounds/fx/frog");

		giant_potion = (AudioClip)Resources.Load ("Sounds/fx/giant_potion");

		heart = (AudioClip)Resources.Load ("Sounds/fx/heart");

		magic_throw = (AudioClip)Resources.Load ("Sounds/fx/magic_throw");

		coin_decrease = (AudioClip)Resources.Load ("Sounds/fx/money_loss");

		open_bag = (AudioClip)Resources.Load ("Sounds/fx/open_bag");

		rock_drop = (AudioClip)Resources.Load ("Sounds/fx/rock_drop");

		spaceship1 = (AudioClip)Resources.Load ("Sounds/fx/spaceship1");

		spaceship2 = (AudioClip)Resources.Load ("Sounds/fx/spaceship2");

		torch = (AudioClip)Resources.Load ("Sounds/fx/torch");

		sword1 = (AudioClip)Resources.Load ("Sounds/fx/sword1");

		sword2 = (AudioClip)Resources.Load ("Sounds/fx/sword2");

		character_au = (AudioClip)Resources.Load ("Sounds/fx/character_au");

		character_ye = (AudioClip)Resources.Load ("Sounds/fx/character_ye");

		magic_prev = (AudioClip)Resources.Load ("Sounds/fx/magic_prev");

		tree_grow = (AudioClip)Resources.Load ("Sounds/fx/tree_grow");

		impact = (AudioClip)Resources.Load ("Sounds/fx/impact");

		hoe1 = (AudioClip)Resources.Load ("Sounds/fx/hoe1");

		hoe2 = (AudioClip)Resources.Load ("Sounds/fx/hoe2");

		poof = (AudioClip)Resources.Load ("Sounds/fx/poof");

		bell = (AudioClip)Resources.Load ("Sounds/fx/bell");

		hammer_rock = (AudioClip)Resources.Load ("Sounds/fx/hammer_rock");

		break_crystal = (AudioClip)Resources.Load ("Sounds/fx/break_crystal");

		pick = (AudioClip)Resources.Load ("Sounds/fx/pick");

		wood = (AudioClip)Resources.Load ("Sounds/fx/wood");

		night_ambient = (AudioClip)Resources.Load ("Sounds/fx/night_ambient");

		day_ambient = (AudioClip)Resources.Load ("Sounds/fx/day_ambient");

		torch_off = (AudioClip)Resources.Load ("Sounds/fx/torch_off");

		alert = (AudioClip)Resources.Load ("Sounds/fx/alert");

		character_cough = (AudioClip)Resources.Load ("Sounds/fx/character_cough");

		click = (AudioClip)Resources.Load ("Sounds/fx/click");

		wish = (AudioClip)Resources.Load ("Sounds/fx/wish");

		sheep = (AudioClip)Resources.Load ("Sounds/fx/sheep");

		// Opens the half-second window during which PlaySound discards requests.
		StartCoroutine (endIniWait());
	}

	/// <summary>
	/// True until endIniWait finishes. While it is true, PlaySound starts nothing, so sounds
	/// requested during startup are lost rather than queued.
	/// </summary>
	private bool ini_wait = true;

	private IEnumerator endIniWait(){
		yield return new WaitForSeconds(0.5f);
		ini_wait = false;
	}

	/// <summary>
	/// Goes to OPENED only when the base Activity init accepts; a false from the base is passed
	/// back with the state unchanged, and finish below follows the same pattern for CLOSED.
	/// </summary>
	public override bool init(){

		if(!base.init()){
			return false;
		}
				
		setState = State.OPENED;

		return true;
	}

	public override bool finish(){
		if(!base.finish()){
			return false;
		}

		setState = State.CLOSED;

		return true;
	}

	/// <summary>
	/// Waits out the delay, then scans the channels in index order and plays on the first one that
	/// is not playing. If all eight are busy, the clip is dropped without notice. Example: with
	/// channels 0 and 1 playing, the clip goes to channel 2 with the given volume and loop flag.
	/// </summary>
	protected IEnumerator PlaySoundCoroutine(AudioClip audioClip,float delay = 0f,bool loop = false,float volume = 1f){

		yield return new WaitForSeconds(delay);

		bool b_chanel_found = false;

		for(int i=0;i<channelNumber;i++){

			if (!channels[i].isPlaying){
				channels[i].volume = volume;
				channels[i].clip = audioClip;
				channels[i].loop = loop;
				channels[i].Play();
				b_chanel_found = true;
				break;
			}
		}
	}

	/// <summary>
	/// The delay passes before a channel is chosen, so the choice reflects what is playing when the
	/// track actually starts.
	/// </summary>
	protected IEnumerator PlayMusicCoroutine(AudioClip audioClip,float delay = 0f,bool loop = false,float volume = 1f){

		yield return new WaitForSeconds(delay);

		// Only the music fades stop, not the delayed sounds or the startup wait; the fading flags
		// are left as they were.
		if(fading_channel1 || fading_channel2){
			foreach(Coroutine fade in music_fades){
				StopCoroutine(fade);
			}
		}
		music_fades.Clear();

		// A fade cut short above leaves its channel playing at the volume it had reached. The
		// fade-out started here takes that current volume as its start, so the level does not
		// jump.
		if (!channelMusic1.isPlaying){

			channelMusic1.clip = audioClip;
			channelMusic1.loop = loop;

			music_fades.Add(StartCoroutine(fadeInSound(channelMusic1,volume)));

			if(channelMusic2.isPlaying){
				music_fades.Add(StartCoroutine(fadeOutSound(channelMusic2,channelMusic2.volume)));
			}
		}else{

			// Channel 2 receives the track whenever channel 1 is busy, even if channel 2 is also
			// playing; fadeInSound then restarts it from volume 0 with the new clip.
			channelMusic2.clip = audioClip;
			channelMusic2.loop = loop;

			music_fades.Add(StartCoroutine(fadeInSound(channelMusic2,volume)));

			if(channelMusic1.isPlaying){
				music_fades.Add(StartCoroutine(fadeOutSound(channelMusic1,channelMusic1.volume)));
			}
		}
	}

	/// <summary>
	/// Linear rolloff with a minimum distance of 500 units; within that distance of the listener
	/// Unity applies no distance attenuation.
	/// </summary>
	protected void ConfigureChannel(AudioSource source){

		source.rolloffMode = AudioRolloffMode.Linear;
		source.minDistance = 500;
	}

	/// <summary>
	/// With sounds muted the clip still plays, at volume 0, and occupies a channel, so
	/// IsPlayingSound still reports it. During the startup window the request is dropped before any
	/// delay is counted.
	/// </summary>
	public void PlaySound(AudioClip audioClip,float delay = 0f,bool loop = false,float volume = 1f){

		if(b_sounds_muted){
			volume = 0f;
		}

		if(ini_wait == false){
			StartCoroutine(PlaySoundCoroutine(audioClip,delay,loop,volume));
		}
	}

	/// <summary>
	/// By default stops only the first matching channel in index order; with stopOnlyFirst false it
	/// stops every channel playing that clip. The stop is immediate, with no fade.
	/// </summary>
	public void StopSound(AudioClip audioClip,bool stopOnlyFirst = true){

		for(int i=0;i<channelNumber;i++){

			if (channels[i].isPlaying && channels[i].clip == audioClip){
				channels[i].Stop();

				if(stopOnlyFirst){
					break;
				}
			}
		}
	}

	/// <summary>
	/// Unlike PlaySound, music is not blocked by the startup window. With music muted the track
	/// still starts and crossfades, but it stays at volume 0.
	/// </summary>
	public void PlayMusic(AudioClip audioClip,float delay = 0f,bool loop = false,float volume = 1f){

		if(b_music_muted){
			volume = 0f;
		}

		StartCoroutine(PlayMusicCoroutine(audioClip,delay,loop,volume));
	}

	/// <summary>
	/// Checks channel 1 first and acts on only one channel, so if both channels hold the clip,
	/// channel 2 is left alone. A fade-out started here is stored with the other fades so the next
	/// PlayMusic can cancel it.
	/// </summary>
	public void StopMusic(AudioClip audioClip,bool fadeOut = false){

		if (channelMusic1.isPlaying && channelMusic1.clip == audioClip){

			if(fadeOut){
				music_fades.Add(StartCoroutine(fadeOutSound(channelMusic1,channelMusic1.volume)));
			}else{
				channelMusic1.Stop();
			}

		}else if (channelMusic2.isPlaying && channelMusic2.clip == audioClip){

			if(fadeOut){
				music_fades.Add(StartCoroutine(fadeOutSound(channelMusic2,channelMusic2.volume)));
			}else{
				channelMusic2.Stop();
			}
		}
	}

	/// <summary>
	/// A clip counts while its channel is playing, including a track that is partway through a
	/// fade-out.
	/// </summary>
	public bool IsPlayingMusic(AudioClip audioClip){

		if (channelMusic1.isPlaying && channelMusic1.clip == audioClip){
			return true;
		}

		if (channelMusic2.isPlaying && channelMusic2.clip == audioClip){
			return true;
		}

		return false;
	}

	public bool IsPlayingSound(AudioClip audioClip){

		for(int i=0;i<channelNumber;i++){

			if (channels[i].isPlaying && channels[i].clip == audioClip){
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// The loop does not stop at the first match, so the last matching channel in index order is
	/// the one faded. The fade starts from volume 1 whatever the channel's current volume, and it
	/// is not added to music_fades.
	/// </summary>
	public void StartSoundFadeOut(AudioClip clip){

		AudioSource source = null;

		for(int i=0;i<channelNumber;i++){
			if(channels[i].isPlaying && channels[i].clip == clip){
				source = channels[i];
			}
		}

		if(source != null){
			StartCoroutine(fadeOutSound(source));
		}
	}

	/// <summary>
	/// Lowers the volume by 1.5 per second of frame time, clamps it at 0 and then stops the
	/// channel; from 1.0 this takes about 0.67 seconds. The fading flags are set only for the two
	/// music channels.
	/// </summary>
	public IEnumerator fadeOutSound(AudioSource channel,float startVolume = 1f){

		if(channel == channelMusic1){
			fading_channel1 = true;
		}else if(channel == channelMusic2){
			fading_channel2 = true;
		}

		channel.volume = startVolume;

		while (channel.volume > 0){
			channel.volume -= Time.deltaTime * 1.5f;

			if (channel.volume <= 0){
				channel.volume = 0;
			}

			yield return new WaitForEndOfFrame();
		}

		channel.Stop();

		if(channel == channelMusic1){
			fading_channel1 = false;
		}else if(channel == channelMusic2){
			fading_channel2 = false;
		}
	}

	/// <summary>
	/// Starts the channel at volume 0 and raises it by 1 per second of frame time up to endVolume,
	/// so a fade-in to full volume takes about one second. Play() restarts the clip from its
	/// beginning.
	/// </summary>
	private IEnumerator fadeInSound(AudioSource channel,float endVolume = 1f){

		if(channel == channelMusic1){
			fading_channel1 = true;
		}else if(channel == channelMusic2){
			fading_channel2 = true;
		}

		channel.volume = 0;

		channel.Play();

		// Muting the music ends the fade-in where it is, at volume 0.
		while (channel.volume < endVolume && !b_music_muted){
			channel.volume += Time.deltaTime;

			if (channel.volume >= endVolume){
				channel.volume = endVolume;
			}

			yield return new WaitForEndOfFrame();
		}

		if(channel == channelMusic1){
			fading_channel1 = false;
		}else if(channel == channelMusic2){
			fading_channel2 = false;
		}
	}

	/// <summary>
	/// Acts on the global AudioListener volume, so it silences effects and music together without
	/// touching the per-channel volumes or the mute flags.
	/// </summary>
	public void Mute(bool mute){

		if(mute){
			AudioListener.volume = 0f;
		}else{
			AudioListener.volume = 1f;
		}
	}

	/// <summary>
	/// Unmuting sets both music channels to 1, not to the volume each track was started with.
	/// </summary>
	public void MuteMusic(bool mute){

		if(mute){
			channelMusic1.volume = 0f;
			channelMusic2.volume = 0f;
		}else{
			channelMusic1.volume = 1f;
			channelMusic2.volume = 1f;
		}

		b_music_muted = mute;
	}

	/// <summary>
	/// Muting cuts off the effects already playing. Unmuting restores nothing; it only lets later
	/// PlaySound calls use their requested volume.
	/// </summary>
	public void MuteSounds(bool mute){

		if(mute){
			StopAllSounds();
		}

		b_sounds_muted = mute;

	}

	public void StopAllSounds(){
		for(int i=0;i<channelNumber;i++){
			channels[i].Stop();
		}
	}

	/// <summary>
	/// Stops both music channels at once without a fade; the stored fade coroutines are not
	/// cancelled.
	/// </summary>
	public void StopAllMusic(){
		channelMusic1.Stop();
		channelMusic2.Stop();
	}
}
