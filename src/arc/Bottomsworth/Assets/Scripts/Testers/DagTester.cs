/*
 * Builds the ChallengeGraph from the assigned text asset at start.
 */
using UnityEngine;

[AddComponentMenu("")]
public class DagTester : MonoBehaviour {
  public TextAsset dag;

  void Start() {
    ChallengeGraph.Initialize(dag);
  }
}
