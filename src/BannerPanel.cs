/*
 * A banner panel type on PanelBase with no behaviour of its own.
 */
using UnityEngine;

#pragma warning disable 0649
public class BannerPanel : PanelBase<BannerPanel> {

  // Start is called before the first frame update
  void Start () {
    
  }

  // Update is called once per frame
  void Update () {
    
  }
}
