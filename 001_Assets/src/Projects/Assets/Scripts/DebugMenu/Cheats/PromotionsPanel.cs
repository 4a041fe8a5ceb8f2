/*
 * Debug panel for promotions. A dropdown lists promotion types, and Start and End buttons dispatch
 * promotion cheat events followed by a menu-toggle event. Listeners are added in Start and removed
 * in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using com.pellano.slingo.events;

    public class PromotionsPanel : MonoBehaviour
{
        public UIButton     DropdownButton;      // When pressed, displays the items list
        public UIPanel      DropdownBackground;  // The gray background behind the items list
        public GameObject   DropdownItem;        // The prefab with a UIButton and UILabel which represents 1 item in the list
        public UIGrid       Grid;                // The parent grid for the dropdown items

        public UIButton     StartButton;
        public UIButton     EndButton;

        public UIInput      DurationInput;

        /// <summary>
        /// Set by picking a dropdown item. The start and end handlers do not read it.
        /// </summary>
        private PromotionType SelectedPromoType;


        #region Override Methods
        private void Start() {
            InitializeDropdown();
            AddListeners();
        }

        private void OnDestroy() {
            RemoveListeners();
        }
        #endregion // Override Methods

        #region Private Methods
        private void AddListeners () {
            EventDelegate.Add(DropdownButton.onClick, OnDropdownClick);
            EventDelegate.Add(StartButton.onClick, OnPromotionStartClick);
            EventDelegate.Add(EndButton.onClick, OnPromotionEndClick);
        }
        private void RemoveListeners () {
            EventDelegate.Remove(DropdownButton.onClick, OnDropdownClick);
            EventDelegate.Remove(StartButton.onClick, OnPromotionStartClick);
            EventDelegate.Remove(EndButton.onClick, OnPromotionEndClick);
        }

        private void InitializeDropdown() {
            // The loop runs only for i = 0, so the dropdown lists just the PromotionType with
            // value 0.
            for (int i = 0; i < 1; ++i) {
                GameObject item = NGUITools.AddChild(Grid.gameObject, DropdownItem);
                UIButton button = item.GetComponent<UIButton>();
                UILabel label = button.gameObject.GetComponentInChildren<UILabel>();
                label.text = ((PromotionType)i).ToString();

                EventDelegate.Add(button.onClick, OnGridItemClick);

                item.SetActive(true);
            }

            // The template and background start hidden. The clones stay active under the grid.
            DropdownBackground.gameObject.SetActive(false);
            DropdownItem.SetActive(false);
        }

        private void OnDropdownClick() {
            DropdownBackground.gameObject.SetActive(!DropdownBackground.gameObject.activeSelf);
        }

        private void OnGridItemClick() {
            string promoText = UIButton.current.gameObject.GetComponentInChildren<UILabel>().text;
            // The label holds an enum name written in InitializeDropdown, so parsing it back
            // yields the same type.
            SelectedPromoType = (PromotionType)Enum.Parse(typeof(PromotionType), promoText);
            DropdownButton.GetComponentInChildren<UILabel>().text = promoText;

            // The background is open while an item is clickable, so this toggle closes it.
            OnDropdownClick();
        }
        
        private void OnPromotionStartClick() {
            int duration;

            // Non-numeric, zero or negative input falls back to 10. For example, "-5" becomes 10
            // and "30" stays 30.
            if (!int.TryParse(DurationInput.value, out duration) || duration <= 0) {
                // Fall back to default of 10 minutes if there is an issue with getting the right value from the input panel
                duration = 10;
                DurationInput.value = duration.ToString();
            }

            // The promotion sent is always HEARTS_HAPPY_HOUR, whatever the dropdown shows.
            PromotionStartCheatParams parms = new PromotionStartCheatParams(PromotionType.HEARTS_HAPPY_HOUR, duration);
            EventDispatcher.TriggerEvent(new CheatEvent(parms));
            // The start event is dispatched before the toggle.
            EventDispatcher.TriggerEvent(new CheatEvent(new ToggleMenuCheatParams()));
        }

        private void OnPromotionEndClick() {
            // Ends HEARTS_HAPPY_HOUR, whichever type is selected.
            PromotionEndCheatParams parms = new PromotionEndCheatParams(PromotionType.HEARTS_HAPPY_HOUR);
            EventDispatcher.TriggerEvent(new CheatEvent(parms));
            EventDispatcher.TriggerEvent(new CheatEvent(new ToggleMenuCheatParams()));
        }
        #endregion // Private Methods
}
