/*
 * A general UI component reused by shop tiles, unlockable cars and maps, achievements and popups;
 * each prefab fills in the generic text, image, sprite and button arrays. crystalId sends
 * real-money gold purchases to IAPController. unlockId ties the object to an entry in the player's
 * allUnlock list: images[0] shows whether it is owned, and Click either buys it for gold through
 * the confirm dialog or equips it. Ids 20000 to 20005 are achievements whose progress Refresh
 * displays, and each awards gold once when its threshold is reached. Changes to unlocks or to what
 * is equipped call RefreshAll, so every active ObjectController redraws from the shared player
 * data.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectController : MonoBehaviour
{
    /// <summary>
    /// Values 1 to 8 choose a gold pack in DoBuyCrystalWithMoney; any other value makes that method
    /// do nothing.
    /// </summary>
    public int crystalId;
    /// <summary>
    /// Values of zero or below skip the OnEnable refresh and the equip branch of Click. Click
    /// treats ids below 10000 as cars and ids of 10000 and above as maps. Refresh treats 20000 to
    /// 20005 as achievements.
    /// </summary>
    public int unlockId;
    /// <summary>
    /// Compared with the player's gold in Click and subtracted from it in BuyCallback.
    /// </summary>
    public int goldPrice;
    public string url;
    public string unlockName;  
    public GameObject[] gameObjects;
    public Text[] texts;
    public Image[] images;
    public Sprite[] sprites;
    public Button[] buttons;
    /// <summary>
    /// Only objects with a positive unlockId refresh. Popups and gold tiles keep the default of 0,
    /// so their images[0] is left untouched.
    /// </summary>
    void OnEnable()
    {
        if (unlockId > 0)
        {
            Refresh();
        }
    }
    /// <summary>
    /// Only starts a store purchase; the gold is credited later when the store calls
    /// IAPController.ProcessPurchase.
    /// </summary>
    public void DoBuyCrystalWithMoney()
    {
        if (crystalId == 1)
        {
            Singleton<GameController>.Instance.iapController.BuyGold100();
        }
        else if (crystalId == 2)
        {
            Singleton<GameController>.Instance.iapController.BuyGold300();
        }
        else if (crystalId == 3)
        {
            Singleton<GameController>.Instance.iapController.BuyGold900();
        }
        else if (crystalId == 4)
        {
            Singleton<GameController>.Instance.iapController.BuyGold2500();
        }
        else if (crystalId == 5)
        {
            Singleton<GameController>.Instance.iapController.BuyGold5000();
        }
        else if (crystalId == 6)
        {
            Singleton<GameController>.Instance.iapController.BuyGold7500();
        }
        else if (crystalId == 7)
        {
            Singleton<GameController>.Instance.iapController.BuyGold20000();
        }
        else if (crystalId == 8)
        {
            Singleton<GameController>.Instance.iapController.BuyGold50000();
        }
    }
    public void GoToURL()
    {
        Application.OpenURL(url);
    }
    /// <summary>
    /// images[0] doubles as the owned flag that Click reads. It is cleared first and then set only
    /// if allUnlock contains the id, so each call reflects the current list.
    /// </summary>
    public void IsBought()
    {
        images[0].enabled = false;
        if (Singleton<GameController>.Instance.playerDataVO.allUnlock.Contains(unlockId))
        {            
            images[0].enabled = true;            
        }        
    }
    /// <summary>
    /// Moves the shared car or map marker onto this object's position when its id is the current
    /// car or the current map.
    /// </summary>
    public void IsEquipped()
    {
        if (unlockId == Singleton<GameController>.Instance.playerDataVO.currentCar)
        {
            Singleton<GameController>.Instance.currentlyUseGameObject.transform.position = transform.position;
        }
        if (unlockId == Singleton<GameController>.Instance.playerDataVO.currentMap)
        {
            Singleton<GameController>.Instance.currentMapGameObject.transform.position = transform.position;
        }        
    }
    /// <summary>
    /// IsBought runs first so that images[0] is current before anything else reads it.
    /// </summary>
    public void Refresh()
    {        
        IsBought();
        IsEquipped();
        // Ids above 20005 reach this block but match no branch, so their text is not changed.
        if (unlockId >= 20000)
        {
            if (unlockId == 20000)
            {
                // For example, a carHit of 42 shows "42/100". At 100 or more, and only if the id
                // is not yet unlocked, the achievement is recorded, 50 gold is added and the data
                // is saved.
                texts[0].text = Singleton<GameController>.Instance.playerDataVO.carHit + "/100";
                if (Singleton<GameController>.Instance.playerDataVO.carHit >= 100)
                {                                        
                    // This check makes each award happen only once. It also ends the recursion,
                    // because RefreshAll below calls Refresh on this same object again after the
                    // id has been added.
                    if (!Singleton<GameController>.Instance.playerDataVO.allUnlock.Contains(unlockId))
                    {
                        Singleton<GameController>.Instance.PlaySoundEffect("Award");
                        Singleton<GameController>.Instance.playerDataVO.allUnlock.Add(unlockId);                        
                        Singleton<GameController>.Instance.playerDataVO.gold += 50;
                        Singleton<GameController>.Instance.RefreshGold();
                        Singleton<GameController>.Instance.Save();                        
                        // Refreshes every other object so that images and markers reflect the new
                        // unlock.
                        RefreshAll();
                    }
                }
            }
            else if (unlockId == 20001)
            {
                texts[0].text = Singleton<GameController>.Instance.playerDataVO.carHit + "/1000";
                if (Singleton<GameController>.Instance.playerDataVO.carHit >= 1000)
                {
                    if (!Singleton<GameController>.Instance.playerDataVO.allUnlock.Contains(unlockId))
                    {
                        Singleton<GameController>.Instance.PlaySoundEffect("Award");
                        Singleton<GameController>.Instance.playerDataVO.allUnlock.Add(unlockId);
                        Singleton<GameController>.Instance.playerDataVO.gold += 500;
                        Singleton<GameController>.Instance.RefreshGold();
                        Singleton<GameController>.Instance.Save();                        
                        RefreshAll();

                    }
                }
            }
            else if (unlockId == 20002)
            {
                texts[0].text = Singleton<GameController>.Instance.playerDataVO.peopleSend + "/100";
                if (Singleton<GameController>.Instance.playerDataVO.peopleSend >= 100)
                {
                    if (!Singleton<GameController>.Instance.playerDataVO.allUnlock.Contains(unlockId))
                    {
                        Singleton<GameController>.Instance.PlaySoundEffect("Award");
                        Singleton<GameController>.Instance.playerDataVO.allUnlock.Add(unlockId);
                        Singleton<GameController>.Instance.playerDataVO.gold += 50;
                        Singleton<GameController>.Instance.RefreshGold();
                        Singleton<GameController>.Instance.Save();                        
                        RefreshAll();
                    }
                }
            }
            else if (unlockId == 20003)
            {
                texts[0].text = Singleton<GameController>.Instance.playerDataVO.peopleSend + "/1000";
                if (Singleton<GameController>.Instance.playerDataVO.peopleSend >= 1000)
                {
                    if (!Singleton<GameController>.Instance.playerDataVO.allUnlock.Contains(unlockId))
                    {
                        Singleton<GameController>.Instance.PlaySoundEffect("Award");
                        Singleton<GameController>.Instance.playerDataVO.allUnlock.Add(unlockId);
                        Singleton<GameController>.Instance.playerDataVO.gold += 500;
                        Singleton<GameController>.Instance.RefreshGold();
                        Singleton<GameController>.Instance.Save();                        
                        RefreshAll();

                    }
                }
            }
            else if(unlockId == 20004)
            {
                // This achievement and the next one track turboUsed against thresholds of 10 and
                // 100, paying 50 and 250 gold.
                texts[0].text = Singleton<GameController>.Instance.playerDataVO.turboUsed + "/10";
                if (Singleton<GameController>.Instance.playerDataVO.turboUsed >= 10)
                {
                    if (!Singleton<GameController>.Instance.playerDataVO.allUnlock.Contains(unlockId))
                    {
                        Singleton<GameController>.Instance.PlaySoundEffect("Award");
                        Singleton<GameController>.Instance.playerDataVO.allUnlock.Add(unlockId);
                        Singleton<GameController>.Instance.playerDataVO.gold += 50;
                        Singleton<GameController>.Instance.RefreshGold();
                        Singleton<GameController>.Instance.Save();
                        RefreshAll();
                    }
                }
            }
            else if (unlockId == 20005)
            {
                texts[0].text = Singleton<GameController>.Instance.playerDataVO.turboUsed + "/100";
                if (Singleton<GameController>.Instance.playerDataVO.turboUsed >= 100)
                {
                    if (!Singleton<GameController>.Instance.playerDataVO.allUnlock.Contains(unlockId))
                    {
                        Singleton<GameController>.Instance.PlaySoundEffect("Award");
                        Singleton<GameController>.Instance.playerDataVO.allUnlock.Add(unlockId);
                        Singleton<GameController>.Instance.playerDataVO.gold += 250;
                        Singleton<GameController>.Instance.RefreshGold();
                        Singleton<GameController>.Instance.Save();
                        RefreshAll();
                    }
                }
            }


        }
    }
    /// <summary>
    /// FindObjectsOfType returns only active objects; inactive ones catch up through OnEnable when
    /// they are shown again.
    /// </summary>
    public void RefreshAll()
    {
        ObjectController[] objectControllers = FindObjectsOfType<ObjectController>();
        foreach (ObjectController o in objectControllers)
        {
            o.Refresh();
        }
    }
    /// <summary>
    /// An object not yet owned (images[0] off) leads to a purchase prompt; an owned object is
    /// equipped.
    /// </summary>
    public void Click()
    {
        Singleton<GameController>.Instance.PlaySoundEffect("ButtonPressed");
        if (!images[0].enabled)
        {
            // The player can buy at exactly the price: with 100 gold and a goldPrice of 100, the
            // confirm dialog opens.
            if (Singleton<GameController>.Instance.playerDataVO.gold < goldPrice)
            {
                // Null is an empty callback, so closing this dialog does nothing.
                Singleton<GameController>.Instance.confirmController.DoShowOkay("Cannot buy " + unlockName, "Need " + goldPrice + " Gold", Null);
            }
            else
            {
                // BuyCallback is passed as the confirm action; gold is deducted there, not here.
                Singleton<GameController>.Instance.confirmController.DoShowConfirm("Buy " + unlockName, goldPrice + " Gold", BuyCallback);
            }
        }
        else
        {
            if (unlockId > 0)
            {
                // Ids below 10000 set the current car; ids of 10000 and above set the current map.
                if(unlockId < 10000)
                {
                    Singleton<GameController>.Instance.playerDataVO.currentCar = unlockId;
                    Singleton<GameController>.Instance.RefreshCar();
                }else if(unlockId >= 10000)
                {
                    Singleton<GameController>.Instance.playerDataVO.currentMap = unlockId;
                    Singleton<GameController>.Instance.RefreshMap();
                    // The car is refreshed after a map change as well as after a car change.
                    Singleton<GameController>.Instance.RefreshCar();
                }

                // Redraws every active object so that IsEquipped moves the markers onto the new
                // selection.
                RefreshAll();
            }
        }
    }
    private void Null()
    {

    }   
    
    /// <summary>
    /// Deducts goldPrice, records the unlock and updates the gold display. The Refresh at the end
    /// re-runs IsBought, so images[0] turns on and the next Click equips the item instead of buying
    /// it.
    /// </summary>
    private void BuyCallback()
    {
        Singleton<GameController>.Instance.PlaySoundEffect("Buy");
        Singleton<GameController>.Instance.playerDataVO.gold -= goldPrice;        
        Singleton<GameController>.Instance.playerDataVO.allUnlock.Add(unlockId);
        Singleton<GameController>.Instance.RefreshGold();
        Refresh();
    }
}
