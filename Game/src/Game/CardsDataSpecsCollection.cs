/*
 * Table of card spec rows with case-insensitive keys.
 */
using Ixtarex.Engine.TableLoader;

namespace Game
{
	public class CardsDataSpecsCollection : CaseInsensitiveTable<CardDataSpecs>
	{
	}
}
