/*
 * Two checks that need no scene: the Authorized request's form table and URL, and a round trip of
 * the socket buffer writers through the matching readers in the same order. The assembly attribute
 * turns off parallel runs for every test class, because the tests share singleton managers and
 * GameRun's one data folder.
 */
using System.Collections;
using SocketProtocol;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ProtocolTests
{
	[Fact]
	public void AuthorizedNeedsExternIdAndVersionAndSendsTheKeysTheServerReads()
	{
		var request = new WebProtocol.ToServer.Authorized();
		request._gameVersion = "1.1.8";
		// With only the version set, GetRequestData returns null instead of a table without
		// extern_id.
		Assert.Null(request.GetRequestData());

		request._externID = "guest-1";
		request._externNick = "Nick";
		Hashtable data = request.GetRequestData();
		Assert.Equal("guest-1", data["extern_id"]);
		Assert.Equal("1.1.8", data["game_version"]);
		Assert.True(data.ContainsKey("session"));
		Assert.Equal("Nick", data["extern_nick"]);
		// An unset picture is left out of the table.
		Assert.False(data.ContainsKey("extern_pic"));
		Assert.Equal("authorized/authorized.php", request.GetURL());
	}

	[Fact]
	public void SocketPacketFieldsReadBackAsWritten()
	{
		byte[] buffer = new byte[64];
		int index = 0;
		Util.SetBuffer(ref buffer, (byte)3, ref index);
		Util.SetBuffer(ref buffer, (short)-2, ref index);
		Util.SetBuffer(ref buffer, 123456, ref index);
		Util.SetBuffer(ref buffer, 1.5f, ref index);
		Util.SetBuffer(ref buffer, 9000000000UL, ref index);
		Util.SetBuffer(ref buffer, "nick", ref index);

		int read = 0;
		Assert.Equal(3, Util.GetByteFromBuffer(buffer, ref read));
		Assert.Equal(-2, Util.GetShortFromBuffer(buffer, ref read));
		Assert.Equal(123456, Util.GetIntFromBuffer(buffer, ref read));
		Assert.Equal(1.5f, Util.GetFloatFromBuffer(buffer, ref read));
		Assert.Equal(9000000000UL, Util.GetULongFromBuffer(buffer, ref read));
		// The string reader takes an explicit length: index minus read is the bytes left after the
		// ulong.
		Assert.Equal("nick", Util.GetStringFromBuffer(buffer, ref read, index - read));
	}
}
