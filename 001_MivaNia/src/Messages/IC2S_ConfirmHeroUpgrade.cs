/*
 * Message contract naming the hero whose upgrade is confirmed.
 */
namespace MivaNia.Messages
{
    public interface IC2S_ConfirmHeroUpgrade {
        string hero_id { get; }
    }
}
