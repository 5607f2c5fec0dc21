/*
 * Runs the stunt shop. Shop buttons can be dragged onto inventory cells to equip stunts, or onto a
 * buy mask to purchase them. Dropping an unpurchased stunt opens a confirm dialog when enough
 * money is held. LoadData pulls stunt info from GameData, applies purchase and cell states from
 * PlayerPrefs, places equipped buttons in their cells and copies each cell onto the in-game stunt
 * button at the same index. Drop handlers read dragedStuntButton and hoveredStuntCell, which
 * buttons and cells set through the Set and UnHover methods before the drop arrives. Every change
 * to cells or purchases ends in SaveData, which writes PlayerPrefs and refreshes the buttons.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class StuntShopManager : MonoBehaviour
{
    /// <summary>
    /// Button being dragged. It is set by the SetDraged methods and by EndDragStuntButtonFromCell,
    /// and cleared at the end of EndDragStuntButton and in DragBackStunt.
    /// </summary>
    public ShopStuntButton dragedStuntButton;
    /// <summary>
    /// Cell under the pointer, or null. Drop handlers use it to choose between equipping, swapping
    /// or returning a button.
    /// </summary>
    public ShopStuntInventoryCell hoveredStuntCell;
    public List<ShopStuntButton> stuntButtons;
    public List<ShopStuntInventoryCell> stuntCells;
    /// <summary>
    /// Drop zone shown while a button is dragged out of a cell; dropping on it unequips the stunt
    /// through DragBackStunt.
    /// </summary>
    public StuntShopDragBack dragBack;
    /// <summary>
    /// Drop target for buying a stunt without equipping it; EndDragStuntButton checks its hovered
    /// state.
    /// </summary>
    public CustomButton buyStuntDragMask;


    /// <summary>
    /// Loaded again from GameData on every LoadData. The lookups below search it linearly by
    /// technical name.
    /// </summary>
    private List<StuntInfo> stuntsInfo;
    /// <summary>
    /// Taken from the in-game canvas on the first LoadData and kept after that.
    /// </summary>
    private StuntIcon[] stuntIcons;

    [Header("Stats")]
    public Text moneyText;

    [Header("StuntInfoGroup")]
    public Text stuntNameText;
    public Text stuntDescriptionText;
    public Text stuntPriceText;
    public StuntsMenu stuntsMenuController;

    public GameObject menuRoot;
    public Canvas stuntsCanvas;




    /// <summary>
    /// Both activating and deactivating reload the data. On activation the money label is refreshed
    /// and the preview plays stunt_stretch_0 first.
    /// </summary>
    public  void  OnActivate(bool activate)
    {
        if (activate == true)
        {
            stuntsMenuController.OnMenuActivate(true);
            moneyText.text = SinglentonMonoBehaviour<GameData>.instance.GetFormatedMoneyText();
            ApplyStuntToPreview("stunt_stretch_0");
            LoadData();
        }
        else
        {
            stuntsMenuController.OnMenuActivate(false);
            LoadData();
        }
    }

    /// <summary>
    /// Rebuilds shop state from saved data. Purchase flags come from PlayerPrefs keys
    /// purchase_&lt;name&gt; and cell contents from cell_&lt;index&gt;, where a missing cell key
    /// reads as none.
    /// </summary>
    public void LoadData()
    {
        stuntsInfo = SinglentonMonoBehaviour<GameData>.instance.GetStuntsInfo();
        if(stuntIcons == null)
        {
            stuntIcons = CanvasController.instance.inGameCanvas.stuntIcons;
        }
        for (int i = 0; i < stuntButtons.Count; i++)
        {
            // Every button is reinitialized before any of them is placed into a cell below.
            stuntButtons[i].InitializeOnStart();
        }

        for (int i = 0; i < stuntsInfo.Count; i++)
        {
            // Only a stored value of 1 marks the stunt purchased. There is no else branch, so a
            // missing or other value leaves purchaseState as GameData returned it.
            if (PlayerPrefs.GetInt("purchase_" + stuntsInfo[i].technicalStuntName, (int)StuntPurchaseState.notPurchased) == 1)
            {
                stuntsInfo[i].purchaseState = StuntPurchaseState.purchased;
            }
        }

        for (int i = 0; i < stuntCells.Count; i++)
        {
            string loadedStuntCellStuntName = PlayerPrefs.GetString("cell_" + i, "none");

            if (loadedStuntCellStuntName != "none")
            {
                ShopStuntButton stuntShopButton = GetStuntButton(loadedStuntCellStuntName);
                ShopStuntInventoryCell stuntCell = stuntCells[i];

                // Equipped buttons are placed instantly rather than by the animated
                // ReturnToCellPosition used after drops, and their raycast targets are switched
                // off.
                stuntShopButton.dragState = StuntDragState.seted_to_cell;
                stuntShopButton.startCellPosition = stuntCell.rectTransform.anchoredPosition;
                stuntShopButton.InstantlyReturnToCellPosition();
                stuntShopButton.EnableRaycastTargets(false);

                stuntCell.SetCellStunt(stuntShopButton.stuntName);

                // Cell index i maps directly to in-game stunt button i, so that array needs at
                // least as many entries as stuntCells. Empty cells deactivate their in-game button
                // instead.
                CanvasController.instance.inGameCanvas.inGameStuntButtons[i].SetStunt(stuntShopButton.stuntName);
                CanvasController.instance.inGameCanvas.inGameStuntButtons[i].SetStuntIcon(GetSpriteIcon(stuntShopButton.stuntName)); 
            }
            else
            {
                CanvasController.instance.inGameCanvas.inGameStuntButtons[i].ActivateButton(false);
            }
            
            // Cells 0 and 1 skip this check, so their blocked state is never read from
            // PlayerPrefs. From index 2 on, a slot is blocked unless cell_slot_<i> reads unlocked,
            // which UnlockCellSlot writes.
            if (i > 1)
            {
                string cellSlotState = PlayerPrefs.GetString("cell_slot_" + i, "locked");

                if (cellSlotState == "unlocked")
                {
                    stuntCells[i].SetCellBlocked(false);
                }
                else
                {
                    stuntCells[i].SetCellBlocked(true);
                }
            }

        }

        // Runs only after every in-game button has its stunt set.
        CanvasController.instance.inGameCanvas.UpdateStuntsValues();

        RefreshStuntButtons();

    }

    /// <summary>
    /// Linear search of the icon table; returns null when no entry matches the name.
    /// </summary>
    private Sprite GetSpriteIcon(string stuntName)
    {
        for (int i = 0; i < stuntIcons.Length; i++)
        {
            if (stuntIcons[i].stuntName == stuntName)
            {
                return stuntIcons[i].stuntSprite;
            }
        }

        return null;
    }

    /// <summary>
    /// A locked stunt shows a notification only when it is affordable. With money 500, a stunt
    /// priced 300 shows it and one priced 600 does not. Purchased stunts never show it.
    /// </summary>
    public void RefreshStuntButtons() 
    {
        moneyText.text = SinglentonMonoBehaviour<GameData>.instance.GetFormatedMoneyText();

        string stuntName;
        StuntInfo stuntInfo;
        for (int i = 0; i < stuntButtons.Count; i++)
        {
            stuntName = stuntButtons[i].stuntName;
            stuntInfo = GetStuntInfo(stuntName);

            if(stuntInfo.purchaseState == StuntPurchaseState.purchased)
            {
                stuntButtons[i].SetButtonState(StuntButtonState.unlocked);
                stuntButtons[i].ActivateNotification(false);
            }
            else if (stuntInfo.purchaseState == StuntPurchaseState.notPurchased)
            {
                stuntButtons[i].SetButtonState(StuntButtonState.locked);
                stuntButtons[i].ActivateNotification(Economy.instance.money >= stuntInfo.price);
            }

        }

    }

    /// <summary>
    /// Purchased stunts can always be dragged. Unpurchased ones can be dragged only if price &lt;=
    /// money, so price 300 with money 299 gives false. A button whose name matches no stunt info
    /// also gives false.
    /// </summary>
    public bool CanBeDragged(ShopStuntButton button)
    {
        for (int i = 0; i < stuntsInfo.Count; i++)
        {
            if (button.stuntName == stuntsInfo[i].technicalStuntName)
            {
                if (stuntsInfo[i].purchaseState == StuntPurchaseState.purchased)
                {
                    return true;
                }
                else
                {
                    return stuntsInfo[i].price <= Economy.instance.money ? true : false;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Writes each cell's current stunt and each purchase state as its int value, flushes
    /// PlayerPrefs, then refreshes the money text and button states. A free cell holds none, and
    /// LoadData reads that back as empty.
    /// </summary>
    public void SaveData() 
    {
        for (int i = 0; i < stuntCells.Count; i++)
        {
            PlayerPrefs.SetString("cell_" + i, stuntCells[i].currentCellStunt);
        }

        for (int i = 0; i < stuntsInfo.Count; i++)
        {
            PlayerPrefs.SetInt("purchase_" + stuntsInfo[i].technicalStuntName, (int)stuntsInfo[i].purchaseState);
        }

        PlayerPrefs.Save();
        RefreshStuntButtons();
    }

    /// <summary>
    /// Stops at the first cell that holds the name.
    /// </summary>
    private bool StuntIsEquiped(string stuntName)
    {
        bool isEquiped = false;
        for (int i = 0; i < stuntCells.Count; i++)
        {
            if (stuntCells[i].currentCellStunt == stuntName)
            {
                isEquiped = true;
                break;
            }
        }
        return isEquiped;
    }

    /// <summary>
    /// Returns the rect of the shop button's image for the named stunt, not the rect of a cell.
    /// </summary>
    public RectTransform GetStuntCellIconRect(string stuntName)
    {
        return GetStuntButton(stuntName).stuntImage.rectTransform;
    }


    /// <summary>
    /// Sets the sibling index to childCount - 1 - offset. With five siblings and the default offset
    /// 1 the index is 3, one below the top. Callers here pass -1, which gives childCount, past the
    /// last index, so the transform moves to the end of its parent's children.
    /// </summary>
    public void SetTopButOneLayer(Transform t, int offset = 1)
    {
        t.transform.SetSiblingIndex(t.transform.parent.childCount - 1 - offset);
    }

    public void SetHoveredStuntCell(ShopStuntInventoryCell cell)
    {
        this.hoveredStuntCell = cell;
    }

    public void SetDragedStuntButton(ShopStuntButton button)
    {
        this.dragedStuntButton = button;
        SetTopButOneLayer(dragedStuntButton.transform, -1);
    }

    /// <summary>
    /// Clears the hover no matter which cell is passed.
    /// </summary>
    public void UnHoverStuntCell(ShopStuntInventoryCell cell)
    {
        this.hoveredStuntCell = null;
    }

    /// <summary>
    /// Raises the drag-back zone and then the button, so the button ends up above the zone, and
    /// then shows the zone.
    /// </summary>
    public void SetDragedStuntButtonFromCell(ShopStuntButton button)
    {
        this.dragedStuntButton = button;
        SetTopButOneLayer(dragBack.transform, -1);
        SetTopButOneLayer(dragedStuntButton.transform, -1);
        dragBack.SetActive(true);
    }

    /// <summary>
    /// Plays the stunt on the preview controller owned by StuntsMenu.
    /// </summary>
    public void ApplyStuntToPreview(string _stuntName)
    {
        stuntsMenuController.controller.PlayStuntHard(_stuntName);
    }

    /// <summary>
    /// Handles a shop button dropped on hoveredStuntCell, which must be non-null. The button and
    /// cell are cached because the dialog answers run later, after EndDragStuntButton has cleared
    /// dragedStuntButton and the hover may have moved. freezePositionTracking stays set while a
    /// dialog is open, and both dialog answers release it.
    /// </summary>
    public void DoStuntCellEvent()
    {

        if (hoveredStuntCell.currentCellStunt == "none")//stunt cell is free
        {
            ShopStuntButton draggedStuntButtonCache = dragedStuntButton;
            ShopStuntInventoryCell hoveredStuntCellCache = hoveredStuntCell;

            string buttonStuntName = dragedStuntButton.stuntName;
            dragedStuntButton.freezePositionTracking = true;

            // An unpurchased stunt needs a confirmed purchase before it lands in the cell. An
            // owned stunt is placed at once.
            if (GetStuntInfo(buttonStuntName).purchaseState == StuntPurchaseState.notPurchased)
            {
        
                if(Economy.instance.money >= GetStuntInfo(buttonStuntName).price)
                {
                    // No sends the button back to its shop slot with raycasts on. Yes places it in
                    // the cell, marks it purchased, subtracts the price, plays the purchase sound
                    // and saves.
                    DialogWindow.instance.ShowWindow("Do you want to purchase " + buttonStuntName + " stunt for " + GetStuntInfo(buttonStuntName).price + "$ ?",

                            new DialogButtonSettings()
                            {
                                buttonText = "No",
                                buttonColor = DialogWindow.instance.defaultNoColor,
                                action = () =>
                                {
                                    draggedStuntButtonCache.dragState = StuntDragState.none;
                                    draggedStuntButtonCache.ReturnToStartPosition();
                                    draggedStuntButtonCache.EnableRaycastTargets(true);

                                    draggedStuntButtonCache.freezePositionTracking = false;
                                }
                            },
                            new DialogButtonSettings()
                            {
                                buttonText = "Yes",
                                buttonColor = DialogWindow.instance.defaultYesColor,
                                action = () =>
                                {
                                    draggedStuntButtonCache.dragState = StuntDragState.seted_to_cell;
                                    draggedStuntButtonCache.startCellPosition = hoveredStuntCellCache.rectTransform.anchoredPosition;
                                    draggedStuntButtonCache.ReturnToCellPosition();

                                    hoveredStuntCellCache.SetCellStunt(buttonStuntName);

                                    draggedStuntButtonCache.freezePositionTracking = false;

                                    GetStuntInfo(buttonStuntName).purchaseState = StuntPurchaseState.purchased;
                                    Economy.instance.money = Economy.instance.money - GetStuntInfo(buttonStuntName).price;
                                    SinglentonMonoBehaviour<EffectsManager>.instance.PlayPurchaseSound();

                                    SaveData();
                                }
                            }
                        );

                }
                else
                {
                        DialogWindow.instance.ShowDefaultNotification("Don't have enough money!", "OK", () =>
                        {
                            
                        });
                }
            }
            else
            {
                draggedStuntButtonCache.dragState = StuntDragState.seted_to_cell;
                draggedStuntButtonCache.startCellPosition = hoveredStuntCellCache.rectTransform.anchoredPosition;
                draggedStuntButtonCache.ReturnToCellPosition();

                hoveredStuntCellCache.SetCellStunt(buttonStuntName);

                draggedStuntButtonCache.freezePositionTracking = false;

                SaveData();
            }
            
        }
        else// stunt cell is taken
        {
            ShopStuntButton draggedStuntButtonCache = dragedStuntButton;
            // The occupying button is found by the cell's stunt name before the cell is
            // overwritten.
            ShopStuntButton cellStuntButtonCache = GetStuntButton(hoveredStuntCell.currentCellStunt);
            ShopStuntInventoryCell hoveredStuntCellCache = hoveredStuntCell;

            string buttonStuntName = dragedStuntButton.stuntName;

            draggedStuntButtonCache.freezePositionTracking = true;
            cellStuntButtonCache.freezePositionTracking = true;

            // Same flow as for a free cell, except that on success the occupant is first sent back
            // to its shop slot with raycasts on, and then the dragged button takes the cell.
            if (GetStuntInfo(buttonStuntName).purchaseState == StuntPurchaseState.notPurchased)
            {

                if (Economy.instance.money >= GetStuntInfo(buttonStuntName).price)
                {

                    DialogWindow.instance.ShowWindow("Do you want to purchase " + buttonStuntName + " stunt for " + GetStuntInfo(buttonStuntName).price + "$ ?",

                            new DialogButtonSettings()
                            {
                                buttonText = "No",
                                buttonColor = DialogWindow.instance.defaultNoColor,
                                action = () =>
                                {
                                    draggedStuntButtonCache.dragState = StuntDragState.none;
                                    draggedStuntButtonCache.ReturnToStartPosition();
                                    draggedStuntButtonCache.EnableRaycastTargets(true);

                                    draggedStuntButtonCache.freezePositionTracking = false;
                                    cellStuntButtonCache.freezePositionTracking = false;
                                }
                            },
                            new DialogButtonSettings()
                            {
                                buttonText = "Yes",
                                buttonColor = DialogWindow.instance.defaultYesColor,
                                action = () =>
                                {
                                    ShopStuntButton tempCellStuntButtonCache = cellStuntButtonCache; 
                                    tempCellStuntButtonCache.dragState = StuntDragState.none;
                                    tempCellStuntButtonCache.ReturnToStartPosition();
                                    tempCellStuntButtonCache.EnableRaycastTargets(true);

                                    draggedStuntButtonCache.dragState = StuntDragState.seted_to_cell;
                                    draggedStuntButtonCache.startCellPosition = hoveredStuntCellCache.rectTransform.anchoredPosition;
                                    draggedStuntButtonCache.ReturnToCellPosition();

                                    hoveredStuntCellCache.SetCellStunt(draggedStuntButtonCache.stuntName);

                                    draggedStuntButtonCache.freezePositionTracking = false;
                                    cellStuntButtonCache.freezePositionTracking = false;

                                    GetStuntInfo(buttonStuntName).purchaseState = StuntPurchaseState.purchased;
                                    Economy.instance.money = Economy.instance.money - GetStuntInfo(buttonStuntName).price;
                                    SinglentonMonoBehaviour<EffectsManager>.instance.PlayPurchaseSound();

                                    SaveData();
                                }
                            }
                        );

                }
                else
                {
                    DialogWindow.instance.ShowDefaultNotification("Don't have enough money!", "OK", () =>
                    {

                    });
                }
            }
            else
            {
                // Owned stunt: the occupant is swapped out and the dragged button is placed
                // without asking.
                cellStuntButtonCache.dragState = StuntDragState.none;
                cellStuntButtonCache.ReturnToStartPosition();
                cellStuntButtonCache.EnableRaycastTargets(true);

                draggedStuntButtonCache.dragState = StuntDragState.seted_to_cell;
                draggedStuntButtonCache.startCellPosition = hoveredStuntCellCache.rectTransform.anchoredPosition;
                draggedStuntButtonCache.ReturnToCellPosition();

                hoveredStuntCellCache.SetCellStunt(draggedStuntButtonCache.stuntName);

                draggedStuntButtonCache.freezePositionTracking = false;
                cellStuntButtonCache.freezePositionTracking = false;

                SaveData();
            }

        }

               
    }

    /// <summary>
    /// Handles a drop of a button dragged out of a cell. Dropping on the drag-back zone unequips
    /// it, and dropping on no cell sends it back to its cell. Dropping on its own cell returns with
    /// nothing changed. An empty cell receives the button, and an occupied cell swaps the cells of
    /// the two buttons.
    /// </summary>
    public void EndDragStuntButtonFromCell(ShopStuntButton button)
    {
        dragedStuntButton = button;

        if (dragBack.isHovered)
        {
            DragBackStunt(button);
        }
        else if (hoveredStuntCell == null)
        {
            // startCellPosition still holds the position of the button's current cell, so the
            // button goes back there.
            button.dragState = StuntDragState.seted_to_cell;
            dragBack.SetActive(false);
            button.ReturnToCellPosition();
            button.EnableRaycastTargets(false);
            SaveData();
        }
        else
        {
            // GetStuntCell finds the cell that currently holds this button's stunt, which is the
            // cell it was dragged from.
            if (hoveredStuntCell == GetStuntCell(button.stuntName))
            {
                return;
            }
            else
            {
                if (hoveredStuntCell.currentCellStunt == "none")
                {
                    // The source cell is cleared before the target is set, so only one cell holds
                    // the stunt.
                    GetStuntCell(button.stuntName).ClearStunt();

                    dragedStuntButton.dragState = StuntDragState.seted_to_cell;
                    dragedStuntButton.startCellPosition = hoveredStuntCell.rectTransform.anchoredPosition;
                    dragedStuntButton.ReturnToCellPosition();

                    hoveredStuntCell.SetCellStunt(dragedStuntButton.stuntName);

                    dragedStuntButton.EnableRaycastTargets(false);

                    dragBack.SetActive(false);

                    SaveData();
                }
                else
                {
                    ShopStuntButton stuntButton_InHoveredCell = GetStuntButton(hoveredStuntCell.currentCellStunt);
                    // The source cell must be looked up here, before either cell is rewritten,
                    // because GetStuntCell searches by current contents. After the first
                    // SetCellStunt below, both cells briefly hold the occupant's name until the
                    // hovered cell is set.
                    ShopStuntInventoryCell draggedButtonInInnitiaLcell = GetStuntCell(button.stuntName);

                    stuntButton_InHoveredCell.dragState = StuntDragState.seted_to_cell;
                    stuntButton_InHoveredCell.startCellPosition = draggedButtonInInnitiaLcell.rectTransform.anchoredPosition;
                    stuntButton_InHoveredCell.motionCoroutine = null;
                    stuntButton_InHoveredCell.ReturnToCellPosition();
                    stuntButton_InHoveredCell.EnableRaycastTargets(false);
                    draggedButtonInInnitiaLcell.SetCellStunt(stuntButton_InHoveredCell.stuntName);




                    dragedStuntButton.dragState = StuntDragState.seted_to_cell;
                    dragedStuntButton.startCellPosition = hoveredStuntCell.rectTransform.anchoredPosition;
                    stuntButton_InHoveredCell.motionCoroutine = null;
                    dragedStuntButton.ReturnToCellPosition();

                    hoveredStuntCell.SetCellStunt(dragedStuntButton.stuntName);

                    button.EnableRaycastTargets(false);

                    dragBack.SetActive(false);

                    SaveData();
                }
                
            }
        }

    }


    /// <summary>
    /// On pointer release over a cell, the button in that cell snaps back to it and the drag-back
    /// zone is hidden. An empty cell holds none, which matches no button unless one is named none,
    /// so nothing happens.
    /// </summary>
    public void PointerUpFromCellInCellRect()
    {
        if (hoveredStuntCell != null)
        {
            ShopStuntButton stuntButtonInHoveredCell = GetStuntButton(hoveredStuntCell.currentCellStunt);
            if (stuntButtonInHoveredCell != null)
            {
                stuntButtonInHoveredCell.dragState = StuntDragState.seted_to_cell;
                dragBack.SetActive(false);
                stuntButtonInHoveredCell.ReturnToCellPosition();
            }
        }
    }

    /// <summary>
    /// Unequips a stunt: the button returns to its shop slot and its drag state is cleared. Every
    /// cell holding its name is cleared, not only the first, and then the data is saved.
    /// </summary>
    public void DragBackStunt(ShopStuntButton button)
    {
        button.dragState = StuntDragState.none;
        button.ReturnToStartPosition();

        dragBack.SetActive(false);

        dragedStuntButton = null;

        for (int i = 0; i < stuntCells.Count; i++)
        {
            if(button.stuntName == stuntCells[i].currentCellStunt)
            {
                stuntCells[i].ClearStunt();
            }
        }

        SaveData();

    }

    /// <summary>
    /// Records the slot as unlocked. LoadData reads cell_slot_&lt;id&gt; when it decides whether
    /// cells from index 2 up are blocked.
    /// </summary>
    public  void UnlockCellSlot(int cellID)
    {
        PlayerPrefs.SetString("cell_slot_" + cellID, "unlocked");
        PlayerPrefs.Save();
        SaveData();
    }

    /// <summary>
    /// Handles three drop outcomes. Over a cell, DoStuntCellEvent equips or buys the stunt. Over
    /// the buy mask, an unpurchased and affordable stunt is offered for purchase, and the button
    /// returns to its slot either way. Anywhere else the button simply returns. dragedStuntButton
    /// is cleared at the end, before any dialog answer, which is why the answers use a cached
    /// reference.
    /// </summary>
    public void EndDragStuntButton(ShopStuntButton button)
    {
        if (hoveredStuntCell != null)
        {
            DoStuntCellEvent();
        }
        else if (buyStuntDragMask.customButtonState == CustomButton.CustomButtonState.hovered)
        {
            ShopStuntButton draggedStuntButtonCache = dragedStuntButton;
            string buttonStuntName = dragedStuntButton.stuntName;
            dragedStuntButton.freezePositionTracking = true;

            if (GetStuntInfo(buttonStuntName).purchaseState == StuntPurchaseState.notPurchased)
            {
                if (Economy.instance.money >= GetStuntInfo(buttonStuntName).price)
                {
                    DialogWindow.instance.ShowWindow("Do you want to purchase " + buttonStuntName + " stunt for " + GetStuntInfo(buttonStuntName).price + "$ ?",
                        new DialogButtonSettings()
                        {
                            buttonText = "No",
                            buttonColor = DialogWindow.instance.defaultNoColor,
                            action = () =>
                            {
                                draggedStuntButtonCache.dragState = StuntDragState.none;
                                draggedStuntButtonCache.ReturnToStartPosition();
                                draggedStuntButtonCache.EnableRaycastTargets(true);

                                draggedStuntButtonCache.freezePositionTracking = false;
                            }
                        },
                        new DialogButtonSettings()
                        {
                            buttonText = "Yes",
                            buttonColor = DialogWindow.instance.defaultYesColor,
                            action = () =>
                            {
                                draggedStuntButtonCache.dragState = StuntDragState.none;
                                draggedStuntButtonCache.ReturnToStartPosition();
                                draggedStuntButtonCache.freezePositionTracking = false;
                                draggedStuntButtonCache.EnableRaycastTargets(true);
                                
                                
                                GetStuntInfo(buttonStuntName).purchaseState = StuntPurchaseState.purchased;
                                Economy.instance.money = Economy.instance.money - GetStuntInfo(buttonStuntName).price;
                                SinglentonMonoBehaviour<EffectsManager>.instance.PlayPurchaseSound();

                                SaveData();
                            }
                        }
                    );
                    
                }
                else
                {
                    DialogWindow.instance.ShowDefaultNotification("Don't have enough money!", "OK", () =>
                    {

                    });
                }

            }
            else
            {
                // An owned stunt dropped on the buy mask just returns to its slot.
                button.dragState = StuntDragState.none;
                button.ReturnToStartPosition();
                draggedStuntButtonCache.freezePositionTracking = false;
                button.EnableRaycastTargets(true);
            }

        }
        else
        {
            button.dragState = StuntDragState.none;
            button.ReturnToStartPosition();
            button.EnableRaycastTargets(true);
        }

        dragedStuntButton = null;
    }



    /// <summary>
    /// Looks up the stunt by technical name; an unknown name passes null on.
    /// </summary>
    public void UpdateStuntInfo(string stuntName)
    {
        UpdateStuntInfo(GetStuntInfo(stuntName));
    }

    /// <summary>
    /// Price text appears only for stunts not yet purchased, for example 300$ for price 300.
    /// Purchased stunts show empty text.
    /// </summary>
    public void UpdateStuntInfo(StuntInfo stuntInfo)
    {
        stuntDescriptionText.text = stuntInfo.description;
        stuntNameText.text = stuntInfo.userStuntName;

        if (GetStuntInfo(stuntInfo.technicalStuntName).purchaseState == StuntPurchaseState.notPurchased)
        {
            stuntPriceText.text = stuntInfo.price + "$";
        }
        else
        {
            stuntPriceText.text = string.Empty;
        }
    }

    /// <summary>
    /// Returns the first cell holding the stunt, or null if the stunt is not equipped.
    /// </summary>
    public ShopStuntInventoryCell GetStuntCell(string stuntName)
    {
        for(int i = 0; i < stuntCells.Count; i++)
        {
            if(stuntCells[i].currentCellStunt == stuntName)
            {
                return stuntCells[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first button with the name, or null. Names passed in by the drop handlers must
    /// match a button.
    /// </summary>
    public ShopStuntButton GetStuntButton(string stuntName)
    {
        for (int i = 0; i < stuntButtons.Count; i++)
        {
            if (stuntName == stuntButtons[i].stuntName)
            {
                return stuntButtons[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first entry whose technicalStuntName matches, or null.
    /// </summary>
    public StuntInfo GetStuntInfo(string stuntName)
    {
        for (int i = 0; i < stuntsInfo.Count; i++)
        {
            if(stuntsInfo[i].technicalStuntName == stuntName)
            {
                return stuntsInfo[i];
            }
        }
        return null;
    }

   

}

/// <summary>
/// Pairs a stunt name with its sprite. The table lives on the in-game canvas and is searched by
/// GetSpriteIcon.
/// </summary>
[System.Serializable]
public class StuntIcon
{
    public string stuntName;
    public Sprite stuntSprite;
}
