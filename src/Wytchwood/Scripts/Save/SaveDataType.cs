namespace Wytchwood
{
    // Each name is the SaveData class a SaveDataTag creates (SaveManager.CreateData finds the type by name)
    public enum SaveDataType
    {
        ItemContainerData,
        GroundItemData,
        ItemGeneratorAreaData,
        MapInformationData,
        WaterSpoutData,
        GardenNodeData,
        LootConditionsData,
        CharacterPositionData,
        MountainGoatData
    }
}
