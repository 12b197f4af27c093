/*
 * Shows one car at a time from Character's car list: its sprite, its name, a price or status label
 * and the coin total. SetState only sets the index, and OnEnable draws that car when OGameMgr
 * activates the popup, so a SetState call made after the popup is shown changes nothing on screen
 * until the next press. Each button release moves, buys or chooses, then redraws. Back and Escape
 * open the results popup through OGameMgr, which hides this one first.
 */
using UnityEngine;

/// <summary>
/// The car shop: browses Character's cars, buys a locked car when the coins cover its price,
/// chooses an owned one, and goes back to the results.
/// </summary>
public class SShopPopup : OPopupScene
{
    public OLabel m_labelName;
    public OLabel m_labelPrice;
    public OLabel m_labelCurrency;
    public SpriteRenderer m_spriteCar;

    private int m_currentIndex;

    /// <summary>
    /// Opens on that car; a number past the list opens on the chosen car.
    /// </summary>
    public void SetState(int index)
    {
        // With 5 cars, index 3 stays 3, while 5 or more falls back to the saved CharacterChosen.
        m_currentIndex = index < Character.Instance.m_listCars.Count ? index : OG.db.Game.CharacterChosen;
    }

    public override void OnEnable()
    {
        base.OnEnable();
        UpdateCar();
    }

    void UpdateCar()
    {
        CCar car = Character.Instance.m_listCars[m_currentIndex];
        m_spriteCar.sprite = car.spriteTexture;
        m_labelName.UpdateLabel(car.name);
        // The chosen test comes first, so the chosen car shows CHOSEN whatever its unlocked flag.
        if (m_currentIndex == OG.db.Game.CharacterChosen)
        {
            m_labelPrice.UpdateLabel("CHOSEN");
        }
        else if (car.unlocked)
        {
            m_labelPrice.UpdateLabel("OWNED");
        }
        else
        {
            m_labelPrice.UpdateLabel(car.price);
        }
        m_labelCurrency.UpdateLabel(OG.db.Game.Currency);
    }

    void Buy()
    {
        CCar car = Character.Instance.m_listCars[m_currentIndex];
        // An owned car is chosen at once. A locked car is only paid for and unlocked, so choosing
        // it takes a second press. Too few coins does nothing.
        if (car.unlocked)
        {
            OG.db.Game.CharacterChosen = m_currentIndex;
            Character.Instance.ChooseCar(m_currentIndex);
        }
        else if (OG.db.Game.Currency >= car.price)
        {
            OG.db.Game.Currency -= car.price;
            car.UnlockChar();
            Character.Instance.m_labelCurrency.UpdateLabel(OG.db.Game.Currency + "");
        }
    }

    public override void OnButtonUp(OButton button)
    {
        int count = Character.Instance.m_listCars.Count;
        if (button.m_buttonId == "btn_left")
        {
            // Adding count before the modulo keeps the index from going negative: with 5 cars,
            // left from 0 gives (0 + 5 - 1) % 5 = 4, and right from 4 wraps to 0.
            m_currentIndex = (m_currentIndex + count - 1) % count;
        }
        else if (button.m_buttonId == "btn_right")
        {
            m_currentIndex = (m_currentIndex + 1) % count;
        }
        else if (button.m_buttonId == "btn_buy")
        {
            Buy();
        }
        else if (button.m_buttonId == "btn_back")
        {
            OnKeycodeEscape();
            // Returning skips UpdateCar, since this popup has just been hidden.
            return;
        }
        UpdateCar();
    }

    public override void OnKeycodeEscape()
    {
        Singleton<OGameMgr>.Instance.ShowPopup("SResultsPopup");
    }
}
