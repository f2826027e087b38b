/*
 * Sets a particle system's start color when it wakes: start markers get startRaceColor and end
 * markers get endRaceColor, and the two are swapped when the selected track runs in inverse
 * direction. Without a PersistentData object the color is left unchanged, but the system still
 * plays.
 */
using UnityEngine;

public class ParticleColorChanger : MonoBehaviour {

	public enum ParticleType{
		StartRace,
		EndRace
	}

	private	PersistentData	persistentData;

	public	ParticleType	particleType;
	public 	Color			startRaceColor;
	public	Color			endRaceColor;

	void Awake(){
		persistentData	= FindObjectOfType( typeof( PersistentData ) ) as PersistentData;

		ParticleSystem ps = GetComponent<ParticleSystem>();

		if( persistentData != null ){
			//Change color according to the selected Track---
			if( persistentData.tracks[persistentData.selectedTrack].inverseDirection ){
				if( particleType == ParticleType.StartRace )
					ps.startColor = endRaceColor;
				else
					ps.startColor = startRaceColor;
			}else{
				if( particleType == ParticleType.StartRace )
					ps.startColor = startRaceColor;
				else
					ps.startColor = endRaceColor;
			}
		}
		ps.Play();
	}
}
