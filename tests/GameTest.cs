using System;
using System.IO;
using UnityEngine;
using Xunit;

// the tests share one engine: they run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts on an empty scene with PlayerPrefs in a fresh file of its own; a test that talks
// to the game's web server starts the stand-in on a free loopback port.
public abstract class GameTest : IDisposable
{
	private readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
	private GameServer server;

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("GAME_PREFS", prefs);
		EngineHost.Reset();
	}

	protected GameServer StartServer()
	{
		server = GameServer.Start(0);
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + server.Port);
		return server;
	}

	// a server that answers nothing: the port of a server that is gone
	protected void NoServer()
	{
		GameServer gone = GameServer.Start(0);
		gone.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + gone.Port);
	}

	public virtual void Dispose()
	{
		EngineHost.Reset();
		if (server != null) server.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		File.Delete(prefs);
	}
}
