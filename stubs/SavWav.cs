// Stands in for SavWav, the helper that saves an AudioClip as a WAV file (GameController.AnimalVoiceRecorded).
// It really writes the clip: Save(name, clip) writes <name>.wav in Application.persistentDataPath as a
// standard RIFF/WAVE file with a 44-byte header, 16-bit PCM, the clip's channels and frequency, its
// samples from AudioClip.GetData clamped to -1..1.
using System.IO;
using System.Text;
using UnityEngine;

public static class SavWav
{
    const int HeaderSize = 44;

    public static bool Save(string filename, AudioClip clip)
    {
        if (clip == null)
        {
            Debug.LogError("SavWav: no clip to save as " + filename);
            return false;
        }

        if (!filename.ToLowerInvariant().EndsWith(".wav"))
            filename += ".wav";

        string filepath = Application.persistentDataPath + "/" + filename;
        Directory.CreateDirectory(Path.GetDirectoryName(filepath));

        int channels = clip.channels;
        int frequency = clip.frequency;
        float[] samples = new float[clip.samples * channels];
        clip.GetData(samples, 0);

        int dataSize = samples.Length * 2;
        using (FileStream stream = new FileStream(filepath, FileMode.Create, FileAccess.Write))
        using (BinaryWriter writer = new BinaryWriter(stream))
        {
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            writer.Write(HeaderSize - 8 + dataSize);
            writer.Write(Encoding.ASCII.GetBytes("WAVE"));
            writer.Write(Encoding.ASCII.GetBytes("fmt "));
            writer.Write(16);                          // fmt chunk size
            writer.Write((short)1);                    // PCM
            writer.Write((short)channels);
            writer.Write(frequency);
            writer.Write(frequency * channels * 2);    // byte rate
            writer.Write((short)(channels * 2));       // block align
            writer.Write((short)16);                   // bits per sample
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(dataSize);

            for (int i = 0; i < samples.Length; i++)
            {
                float sample = Mathf.Clamp(samples[i], -1f, 1f);
                writer.Write((short)Mathf.RoundToInt(sample * short.MaxValue));
            }
        }

        Debug.Log("SavWav: saved " + filepath);
        return true;
    }
}
