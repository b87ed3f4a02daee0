/*
 * Message contract naming the item id to buy coins with gems.
 */
namespace MivaNia.Messages {
	public interface IC2S_BuyCoinsWithGems {
		string item_id {get;}
	}
}
