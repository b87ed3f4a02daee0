/*
 * Authentication message contract: device details, config hash, version, client time and a flag
 * for fake recap events.
 */
using TorvaRio.Debug;

namespace MivaNia.Messages {
	public interface IC2S_Auth {
		string device_model {get;}
		string device_id {get;}
		string config_hash {get;}
		string device_name {get;}
		bool fake_recap_events {get;}
		string version {get; }
		long client_time {get;}
	}
}
