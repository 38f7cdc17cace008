/*
 * Test scene driver that pairs each body with the head at the same index and sets the bodies
 * walking and spinning. Every 0.2 seconds it rigs a fresh copy of one randomly chosen clothing
 * prefab on all bodies, first clearing everything 10% of the time. It also switches all heads
 * between the shooting and normal looks once a second.
 */
using System.Collections;
using UnityEngine;

public class ClothingTester : MonoBehaviour {

	[SerializeField] private Head[] heads;
	[SerializeField] private Body[] bodies;
	[SerializeField] private Clothing[] clothing;

	void Start () {

		// The loop runs over heads, so bodies needs at least as many entries as heads.
		for ( int i=0;i<heads.Length;i++ ) {
			bodies[i].SetHead( heads[i] );
			bodies[i].GetComponent<Animator>().SetTrigger( "walk" );
		}

		StartCoroutine( TestClothing() );
		StartCoroutine( Chomp() );
	}

	// Update is called once per frame
	void Update () {
		foreach (Body body in bodies) {
			// The angle comes from total elapsed time, so all bodies share the same absolute
			// heading, which advances 20 degrees per second.
			body.transform.rotation = Quaternion.Euler( Vector3.up * Time.time * 20 );			
		}
	}

	IEnumerator TestClothing() {
		while ( true ) {
			yield return new WaitForSeconds( 0.2f );

			if ( Random.Range( 0.0f, 1.0f ) < 0.1f ) {
				foreach ( Body body in bodies ) {
					body.ClearClothing();
				}	
			}

			int clothingIndex = Random.Range( 0, clothing.Length );
			foreach (Body body in bodies) {
				// Each body gets its own instance, activated before rigging.
				Clothing cld = Instantiate( clothing[clothingIndex] );
				cld.gameObject.SetActive( true );
				body.RigClothing( cld, true, true );
			}
		}
	}

	IEnumerator Chomp() {
		while (  true ) {
			yield return new WaitForSeconds( 1.0f );
			foreach ( Head head in heads ) {
				head.ShowShootingHead();
			}
			yield return new WaitForSeconds( 1.0f );
			foreach (Head head in heads) {
				head.ShowNormalHead();
			}
		}
	}
}
