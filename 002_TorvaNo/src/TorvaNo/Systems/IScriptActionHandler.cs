/*
 * Declares the actions a script can ask its host to perform: change flags, items and quests, give
 * a creature, open shops or trades, heal, refresh NPCs, warp, resolve NPC references and
 * variables, and reach the player and camera. Only OpenTrade and ScriptWarp return Task and should
 * be awaited.
 */
using Godot;
using TorvaNo.Overworld;

namespace TorvaNo.Systems;

public interface IScriptActionHandler
{
    void SetFlag(string flag);
    void ClearFlag(string flag);
    void GiveItem(string itemId, int quantity);
    void RemoveItem(string itemId, int quantity);
    void GiveDaldedor(string species, int level);
    void OpenShop(int shopId);
    System.Threading.Tasks.Task OpenTrade(string offeredSpecies, int offeredLevel, string wantedSpecies);
    void StartQuest(string questId);
    void AdvanceQuest(string questId, string flag);
    void RefreshNpcs();
    void HealParty();
    System.Threading.Tasks.Task ScriptWarp(int mapX, int mapY, int tileX, int tileY, int npcTileX, int npcTileY, NpcEntity? selfNpc);
    NpcEntity ResolveNpcRef(string npcRef, NpcEntity selfNpc);
    PlayerController GetPlayer();
    Camera2D GetCamera();
    string ResolveVariable(string variable);
}
