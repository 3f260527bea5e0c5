/*
 * Shows a reward box whose drops are unlocked by watching an ad. Show stores the settlement and
 * callback, loads the Spine box for the box type and plays "appear", which OnSpineCompleteEvent
 * turns into a looping "standby". The ad button reports to OnOpenEvent. Completed credits the
 * drops as temporary fragments and saves. CompletedClosed plays "open" and flies one icon per drop
 * up into a layout and then into the game panel's home button, hiding the panel after the last
 * icon lands.
 */
using DG.Tweening;
using Spine.Unity;
using System;
using UnityEngine;
using UnityEngine.UI;

public enum BoxType
{
    Mail,
    OnLine,
}

public class BoxPanel : PanelBase<BoxPanel>
{

    /// <summary>
    /// Hidden clone source for the flying icons. Its first child holds the title Text, and its
    /// width plus 100 sets the spacing between icons.
    /// </summary>
    public Image fragTemplet;
    public SkeletonGraphic spBox;
    public GameObject boxInfo;
    public AdsButton boxBtn;
    public Button colseBtn;
    public Text boxDesc;

    BoxType boxType;
    /// <summary>
    /// Drops are read in pairs, with the item id at each even index.
    /// </summary>
    Settle boxSettle;
    Action onOpened;

    // Use this for initialization
    void Start()
    {
        fragTemplet.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Show(BoxType type, string adSite, Settle settle, Action onOpened)
    {
        boxType = type;
        boxBtn.adSite = adSite;
        boxSettle = settle;
        this.onOpened = onOpened;
        this.Show();
        switch (type)
        {
            case BoxType.Mail:
                spBox.skeletonDataAsset = Reses.Load("Spine/sp_theme_gift02_SkeletonData");
                spBox.Initialize(true);
                boxDesc.text = Reses.LocalString("IDS_OpenBoxDesc1");
                break;
            case BoxType.OnLine:
                spBox.skeletonDataAsset = Reses.Load("Spine/sp_theme_gift_SkeletonData");
                spBox.Initialize(true);
                boxDesc.text = Reses.LocalString("IDS_OpenBoxDesc");
                break;
        }
        // Initialize(true) rebuilds the skeleton and AnimationState, so the handler is attached
        // only after the asset swap.
        spBox.AnimationState.Complete += OnSpineCompleteEvent;
        spBox.AnimationState.ClearTracks();
        spBox.Skeleton.SetSlotsToSetupPose();
        spBox.AnimationState.SetAnimation(0, "appear", false);
    }

    /// <summary>
    /// Only the end of "appear" matters here. Clearing tracks and resetting slots keeps the last
    /// appear pose out of the "standby" loop.
    /// </summary>
    void OnSpineCompleteEvent(Spine.TrackEntry trackEntry)
    {
        if (trackEntry.Animation.Name == "appear")
        {
            spBox.AnimationState.ClearTracks();
            spBox.Skeleton.SetSlotsToSetupPose();
            spBox.AnimationState.SetAnimation(1, "standby", true);
        }
    }

    public void OnOpenEvent(AdEvent e)
    {
        switch (e)
        {
            case AdEvent.Completed:
                // With no settlement, nothing is credited and the callback is skipped.
                if (boxSettle != null)
                {
                    Caches.info.AddTempFragment(boxSettle.drops);
                    Caches.Save();
                    onOpened?.Invoke();
                }
                break;
            case AdEvent.CompletedClosed:
                Caches.info.ClearTemps();
                boxInfo.SetActive(false);
                colseBtn.image.overrideSprite = Reses.Load("UI/btn_zhuye");
                spBox.transform.localPosition = new Vector3(0, -700, 0);
                this.Invoke(0.75f, ()=> {
                    spBox.AnimationState.ClearTracks();
                    spBox.Skeleton.SetSlotsToSetupPose();
                    spBox.AnimationState.SetAnimation(2, "open", false);
                    // Two drop entries make one icon, so a 6-entry list gives num 3.
                    int num = boxSettle.drops.Count / 2;
                    float width = fragTemplet.GetComponent<RectTransform>().rect.width + 100;
                    // Min(1, num - 1) is 0 for a single icon, which then sits at x 0. For more
                    // icons it is 1, shifting the row half a width left, so two icons land at
                    // -width/2 and +width/2.
                    float offsetX = -Mathf.Min(1, (num - 1)) / 2f * width;
                    // With three icons the group drops 100 units. Index 0 goes on top at y 600,
                    // and the other two share a row at y 100.
                    float offsetY = (num == 3) ? -100 : 0;
                    for (int i = 0; i < num; i++)
                    {
                        int index = i;
                        // Icons start 0.2 s apart, beginning at 0.2 s. Copying the loop counter
                        // into index gives each closure its own slot.
                        this.Invoke(0.2f + i * 0.2f, () =>
                        {
                            var level = Items.GetItem(boxSettle.drops[index * 2]).Level;
                            var frag = Instantiate(fragTemplet);
                            frag.transform.SetParent(fragTemplet.transform.parent, false);
                            frag.overrideSprite = level.Fragment.Icon;
                            frag.gameObject.SetActive(true);
                            frag.transform.localPosition = spBox.transform.localPosition + new Vector3(0, 120, 0);
                            frag.transform.localScale = Vector3.zero;
                            frag.transform.GetChild(0).GetComponent<Text>().text = level.Title;
                            Vector3 end;
                            // Up to two icons share one row. From three on, index 0 goes high in
                            // the centre and the rest fill the row one slot to the left.
                            if (num <= 2)
                            {
                                end = new Vector3(offsetX + index * width, 200 + offsetY, 0);
                            }
                            else if (index == 0)
                            {
                                end = new Vector3(0, 700 + offsetY, 0);
                            }
                            else
                            {
                                end = new Vector3(offsetX + (index - 1) * width, 200 + offsetY, 0);
                            }
                            float scaleTime = 0.75f;
                            float jumpTime = 0.75f;
                            var seq = DOTween.Sequence()
                                    .Append(frag.transform.DOScale(1, scaleTime))
                                    .Join(frag.transform.DOLocalJump(end, 0.2f, 1, scaleTime));

                            // The icon grows while jumping to its spot, holds for 0.75 s (scaling
                            // to the scale it already has), then shrinks to 0.1 while jumping in
                            // world space to the home button. Later indexes get lower arcs.
                            DOTween.Sequence()
                                    .Append(seq)
                                    .Append(frag.transform.DOScale(1, 0.75f))
                                    .Append(DOTween.Sequence()
                                               .Join(frag.transform.DOScale(0.1f, jumpTime))
                                               .Join(frag.transform.DOJump(GamePanel.Instance.homeBtn.transform.position, 4 - index, 1, jumpTime))
                                               .OnComplete(() =>
                                               {
                                                   Destroy(frag.gameObject);
                                                   // The last icon starts last and every icon has the
                                                   // same timing, so it lands last; the panel hides
                                                   // 0.45 s after it lands.
                                                   if (index == num - 1)
                                                   {
                                                       this.Invoke(0.45f, () =>
                                                       {
                                                           this.Hide();
                                                       });
                                                   }
                                               }))
                                    ;
                        });
                    }
                });
                break;
        }
    }

}
