namespace MivaNia.Messages
{
	/// <summary>
	/// Values are grouped in ranges (10s rooms, 32 to 35 torches, 48 to 51 empty torches, 64 to 67
	/// lanterns, 80 to 83 empty lanterns, 100 to 102 doors), and each direction group runs W, E, S,
	/// N. Code that derives a direction as value minus group base, for example TorchS is 34 minus
	/// 32 giving 2, relies on that layout, so keep new tiles out of these ranges.
	/// </summary>
	public enum TileType
	{
	// blocks movement
	Wall = 0, // block corridors
	
	// mapped if adjacent to a visited area
	RoomA = 10,
	RoomB = 11,
	
	// mapped if adjacent to a visited area
	Pathway = 20,
	
	// mapped if adjacent to a visited area, blocks movement but transparent
	// these are now treated in code as background colors
	TorchW = 32,
	TorchE = 33,
	TorchS = 34,
	TorchN = 35,
	
	// like above but genrated naturally
	EmptyTorchW = 48,
	EmptyTorchE = 49,
	EmptyTorchS = 50,
	EmptyTorchN = 51,
	
	// mapped if adjacent to a visited area, blocks movement but transparent 
	LanternW = 64,
	LanternE = 65,
	LanternS = 66,
	LanternN = 67,
	
	// like above but empty
	EmptyLanternW = 80,
	EmptyLanternE = 81,
	EmptyLanternS = 82,
	EmptyLanternN = 83,
	
	// mapped if adjacent to a visited area, blocks movement, blocks monsters
	LockedDoor = 100,
	
	// mapped if adjacent to a visited area
	UnlockedDoor = 101, // blocks movement but not monsters
	
	// mapped if adjacent to a visited area
	OpenDoor = 102, // blocks movememnt and monsters
	
	// same as Pathway, should be removed and replaced with setting in the
	// maze back end
	StageCompletePathway = 200
	};
}
