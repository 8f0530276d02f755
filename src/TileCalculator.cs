/// <summary>
/// Turns four blocked flags into a block sprite type and rotation. It counts the open directions
/// and uses their indices to tell which shape and orientation apply. Going by the case comments,
/// the indices are 0 up, 1 right, 2 down, 3 left.
/// </summary>
public static class TileCalculator
{
	public static BlockSpriteData CalcSpriteData(bool[] blockedDirections)
	{
		// `count` holds the number of open (false) entries and `addedDirections` the sum of their
		// indices. `lastDirection` is the last open index and `blockedDirection` the last blocked
		// one. Only the first four entries are read, so the array needs at least four.
		int count = 0;
		int addedDirections = 0;
		int lastDirection = -1;
		int blockedDirection = -1;

		for (int i = 0; i < 4; i++)
		{
			if (blockedDirections[i] == false)
			{
				count++;
				addedDirections += i;
				lastDirection = i;
			}
			else
			{
				blockedDirection = i;
			}
		}

		switch (count)
		{
			case 0:
				//fully blocked
				return new BlockSpriteData(BlockSpriteType.none);
			case 1:
				switch (lastDirection)
				{
					case 0:
						return new BlockSpriteData(BlockSpriteType.side);
					case 1:
						return new BlockSpriteData(BlockSpriteType.side, BlockSpriteRotation.left);
					case 2:
						return new BlockSpriteData(BlockSpriteType.side, BlockSpriteRotation.down);
					case 3:
						return new BlockSpriteData(BlockSpriteType.side, BlockSpriteRotation.right);
				}

				break;
			// With two open sides, the index sum names the pair. The one exception is 3, which can
			// be 0+3 or 1+2.
			case 2:
				//corner case
				switch (addedDirections)
				{
					//top right
					case 1:
						return new BlockSpriteData(BlockSpriteType.corner);
					//top left or bot right
					case 3:
						// This settles the ambiguous sum 3. If up (0) is blocked, the open pair
						// must be 1 and 2, so the result is a corner rotated left. Otherwise it is
						// 0 and 3, a corner rotated right.
						if (blockedDirections[0])
						{
							return new BlockSpriteData(BlockSpriteType.corner, BlockSpriteRotation.left);
						}
						else
						{
							return new BlockSpriteData(BlockSpriteType.corner, BlockSpriteRotation.right);
						}
					//bot left
					case 5:
						return new BlockSpriteData(BlockSpriteType.corner, BlockSpriteRotation.down);
					//top bot
					case 2:
						return new BlockSpriteData(BlockSpriteType.twoSides, BlockSpriteRotation.left);
					//left right
					case 4:
						return new BlockSpriteData(BlockSpriteType.twoSides);
				}

				break;
			// With three open sides, exactly one is blocked, and its index alone picks the
			// rotation.
			case 3:
				//horseshoe case
				switch (blockedDirection)
				{
					case 0:
						return new BlockSpriteData(BlockSpriteType.horseshoe);
					case 1:
						return new BlockSpriteData(BlockSpriteType.horseshoe, BlockSpriteRotation.left);
					case 2:
						return new BlockSpriteData(BlockSpriteType.horseshoe, BlockSpriteRotation.down);
					case 3:
						return new BlockSpriteData(BlockSpriteType.horseshoe, BlockSpriteRotation.right);
				}

				break;
			case 4:
				return new BlockSpriteData(BlockSpriteType.fourSides);
		}

		// Every combination of four flags returns above. This line only meets the language's
		// requirement that every path returns a value.
		return new BlockSpriteData(BlockSpriteType.fourSides);
	}
}
