using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;
using ZENDENIX.Mobile.Droid;
using ZENDENIX.Mobile.Shared;
using ZENDENIX.Mobile.Shared.Sdk;

namespace ZENDENIX.Mobile.Tests;

/// <summary>The rules the notes screens rest on: the rows of a property's note list, what a note is saved as, its content read back.</summary>
[Collection("AuthContext")]
public class NoteRulesTests
{
    static readonly DateTime Day = new(2026, 3, 2, 9, 0, 0, DateTimeKind.Utc);

    static PropertyNoteView Note(int id, NoteType type, int hours, Guid batch = default, int propertyId = 1003) =>
        new(propertyId) { NoteId = id, NoteType = type, BatchId = batch, LastModifiedDateTime = Day.AddHours(hours) };

    [Fact]
    public void NoteRows_PhotosOfABatchShareARow_EveryOtherNoteHasItsOwn_NewestChangeFirst_OtherPropertiesLeftOut()
    {
        var batch = Guid.NewGuid();
        var notes = new List<PropertyNoteView>
        {
            Note(1, NoteType.Photo, 1, batch), Note(2, NoteType.TextNote, 2), Note(3, NoteType.Photo, 3, batch),
            Note(4, NoteType.VoiceMemo, 4), Note(5, NoteType.Photo, 0), Note(6, NoteType.TextNote, 9, propertyId: 1010)
        };

        var rows = PropertyNotesGroupView.Get(1003, notes);

        Assert.Equal(new[] { "VoiceMemo:4", "Photo:1,3", "TextNote:2", "Photo:5" },
            rows.Select(r => r.NoteType + ":" + string.Join(",", r.Notes.Select(n => n.NoteId))));
        Assert.Empty(PropertyNotesGroupView.Get(1003, null));
    }

    [Fact]
    public void SavedNote_CarriesItsTypes_AndItsRecordingOrPhotoAsBase64()
    {
        var recording = new byte[] { (byte)'#', (byte)'!', (byte)'A', (byte)'M', (byte)'R', (byte)'\n', 0x7C, 0x7C };
        var voice = new PropertyNoteView(1003) { NoteType = NoteType.VoiceMemo, ContentType = ContentType.AudioThreeGpp, IsBinary = true, NoteBinary = recording, PropertyAddress = "1425 Larkspur Lane" };
        var text = new PropertyNoteView(1003) { NoteId = 7, NoteType = NoteType.TextNote, ContentType = ContentType.Text, NoteText = "Carpet & paint" };

        var voiceInput = voice.ToPropertyNoteInputModel();
        var textInput = text.ToPropertyNoteInputModel();

        Assert.Equal(recording, Convert.FromBase64String(voiceInput.NoteBinary));
        Assert.Equal((NoteType.VoiceMemo, ContentType.AudioThreeGpp, 1003, "1425 Larkspur Lane", (int?)null), (voiceInput.NoteType, voiceInput.ContentType, voiceInput.PropertyId, voiceInput.PropertyAddress, voiceInput.NoteId));
        Assert.Null(textInput.NoteBinary);
        Assert.Equal((7, "Carpet & paint", ContentType.Text), (textInput.NoteId.Value, textInput.NoteText, textInput.ContentType));
    }

    [Fact]
    public async Task NotesService_PutsTheNoteForTheProperty_AndReadsANotesContentBackAsBytes()
    {
        var photo = new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0, 1, 2, 255 };
        var network = new FakeHandler(r => r.Method == HttpMethod.Put
            ? FakeHandler.Json(HttpStatusCode.OK, "{\"NoteId\":12}")
            : new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(photo) });
        Services.Start(network);
        var service = new PropertyNotesDataService();
        var note = new PropertyNoteView(1003) { NoteType = NoteType.Photo, ContentType = ContentType.ImageJpg, IsBinary = true, NoteBinary = photo };

        var saved = await service.SavePropertyNoteAsync(1003, note.ToPropertyNoteInputModel(), PropertyMode.Commercial);
        var content = await service.GetPropertyNoteAsync(1003, 12, maxPhotoWidth: 360);

        Assert.Equal(12, saved.NoteId);
        Assert.Equal(photo, content);
        Assert.Equal(new[] { "/v20190417/properties/1003/notes", "/v20190417/properties/1003/notes/12" }, network.Paths);
        Assert.Equal("?propertyMode=2", network.Calls[0].Request.RequestUri.Query);
        Assert.Equal("?maxPhotoWidth=360", network.Calls[1].Request.RequestUri.Query);
        var body = JObject.Parse(network.Calls[0].Body);
        Assert.Equal(Convert.ToBase64String(photo), (string)body["NoteBinary"]);
        Assert.Equal((int)NoteType.Photo, (int)body["NoteType"]);
        Assert.Equal((int)ContentType.ImageJpg, (int)body["ContentType"]);
    }
}
