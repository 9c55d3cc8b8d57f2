/*
 * Declares the callback delegate types handed to buttons and creation routines, plus small
 * interfaces for objects that can be created, introduced with a name and text, or selected.
 */
using UnityEngine;
using Bravelio.Entities.Armies;
using Bravelio.Entities.Units;
using Bravelio.Entities.Skills;

delegate void UnitButtonClickCallback(UnitButtonBehaviour inButtonScript, UnitInfo inUnit);
public delegate void ArmyButtonClickCallback(ArmyInfo inArmy);
public delegate void LevelButtonClickCallback(Level inLevel);
public delegate void SkillButtonClickCallback(SkillInfo inSkill);
delegate void SkillUpgradeButtonClickCallback(SkillUpgradeButtonBehaviour inButtonScript, SkillInfo inSkill);

public delegate void CallbackDelegate(MenuButtonViewHandler inButton);

public delegate void CreatedCallback(object inObject);
interface ICooldownable
{
	/// <summary>
	/// Takes the callback through which the created object is handed back, typed only as object.
	/// </summary>
	void StartCreating(CreatedCallback inCreatedCallback);
}

public interface IIntroducable
{
	bool IsIntroducable { get; }
	string Name { get; }
	string Intro { get; }
}
interface ISelectable
{
	bool IsSelected { get; set; }
}
